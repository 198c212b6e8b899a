using System;
using System.IO;

namespace Garlario.IoT.Client.LogFileConverter
{
    internal class D300TargetPathProvider : ID300TargetPathProvider
    {
        /// <summary>
        /// Resolves to CommonApplicationData\Garlario\IoT Client\Temp\D300Converter, for example
        /// under C:\ProgramData on Windows. It is rebuilt on every access and the whole directory
        /// is deleted by the converter.
        /// </summary>
        public string TargetPath => Path.Combine(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                                                           "Garlario",
                                                                           "IoT Client",
                                                                           "Temp"),
                                                              "D300Converter"));
    }
}
