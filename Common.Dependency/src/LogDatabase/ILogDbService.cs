/*
 * Adds log records one at a time and returns every stored record as a list.
 */
using System.Collections.Generic;

namespace Common.Dependency.LogDatabase
{
    public interface ILogDbService
    {
        void AddLog(ILogDbMessage logDbMessage);

        List<ILogDbMessage> GetAllLogMessages();
    }
}
