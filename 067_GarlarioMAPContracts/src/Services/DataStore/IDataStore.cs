using System;
using System.Collections.Generic;
using System.IO;

namespace Garlario.MAP.Contracts.Services.DataStore
{
    /// <summary>
    /// Named entries kept per owner type. The stream members hand out the raw entry; Read and Write
    /// serialize a record kept under its own type.
    /// </summary>
    public interface IDataStore
    {
        bool DoesNameExist(string name, Type owner);

        void Delete(string name, Type owner);

        Stream OpenToRead(string name, Type owner);

        Stream OpenToWrite(string name, Type owner);

        IList<string> GetNames(Type owner);

        T Read<T>(string name);

        void Write<T>(string name, T data, Dictionary<string, string> properties);
    }
}
