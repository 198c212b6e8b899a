using System;
using System.Collections;

namespace Garlario.Core.DriverLoading
{
    /// <summary>
    /// Finds driver classes and hands out one instance per driver class.
    /// </summary>
    public interface IDriverManager
    {
        ArrayList GetClassTypes(Type type);
        object GetSingleton(Type type);
    }
}
