using System.Collections.Generic;

using Common.Dependency.Data;
using Common.Primitives.Enums;
using Common.Primitives.Structs;

namespace Common.Dependency.Configs
{
    /// <summary>
    /// The saved set of terminals and their expert settings, with the sort order.
    /// </summary>
    public interface ISchemaConfig
    {
        List<IExpertData> IExpertDataCollection { get; set; }

        SortConfig SortConfig { get; set; }

        void Serialize(List<IExpertData> expertDataCollection = null, string filePath = null);

        /// <summary>
        /// The mode decides how a single expert is merged into the stored schema; AddOrUpdate is the
        /// default.
        /// </summary>
        void Serialize(IExpertData expertData, SchemaSerializeMode mode = SchemaSerializeMode.AddOrUpdate, string filePath = null);

        /// <summary>
        /// Returns whether the schema was loaded.
        /// </summary>
        bool Deserialize(string filePath = null);

        string PathValidate(string filePath);
    }
}
