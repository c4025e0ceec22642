using System;
using Common.Primitives.Enums;

namespace WelroTor.Lib.Data
{
    /// <summary>
    /// One receiver that a source copies to, as kept in the source's settings. Compared by value.
    /// </summary>
    public class ReceiverInfo
    {
        public Guid Guid { get; set; }

        public string Name { get; set; }

        public string Path { get; set; }

        public string TaskFolder { get; set; }

        public ReceiverType Type { get; set; }

        public double ReceiverLotMultiplier { get; set; } = 1;

        public ReceiverInfo CloneAs() => (ReceiverInfo)MemberwiseClone();

        public override bool Equals(object obj) =>
            obj is ReceiverInfo other && Guid == other.Guid && Name == other.Name && Path == other.Path &&
            TaskFolder == other.TaskFolder && Type == other.Type && ReceiverLotMultiplier == other.ReceiverLotMultiplier;

        public override int GetHashCode() => Guid.GetHashCode();
    }
}
