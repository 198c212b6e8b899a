/*
 * Contract exposing the QC data paths and a method that returns files as a FileInfo list.
 */
using System.Collections.Generic;
using System.IO;

namespace Garlario.IoT.Client.ConfigurationManagement.Contracts
{
    public interface IQcDataRepository
    {
        IQcDataPaths Data { get; set; }

        List<FileInfo> GetFiles();
    }
}
