/*
 * Contract for the instrument settings model: identity and location values, a webcam URL, a log
 * path and the instrument size selection. Changes are tracked through HasChanges,
 * DefaultSerializedValue and IsDataChange. Loading and saving run asynchronously and return a
 * success flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.IoT.Client.ConfigurationTool.Services;

namespace Garlario.IoT.Client.ConfigurationTool.Model
{
    public interface ISettingsModel : IModel
    {
        Dictionary<string, string> LastUpdated { get; }
        string LogFilePath { get; set; }
        string SerialNumber { get; set; }
        string Alias { get; set; }
        string Location { get; set; }
        Uri WebCamUrl { get; set; }
        string InstrumentSize { get; }
        IInstrumentId InstrumentId { get; set; }
        bool IsScanButtonChecked { get; set; }
        string SelectedInstrumentSize { get; set; }
        string CurrentSerialNumberAndSize { get; set; }
        bool HasChanges { get; set; }
        string DefaultSerializedValue { get; set; }
        ObservableCollection<string> GetListOfInstrumentSizes { get; }

        string GetApplicationLogPath(string platform);
        string Serialize();
        Task<bool> RetrieveInstrumentSettingsAsync();
        Task<bool> SaveInstrumentSettingsAsync();
        bool IsDataChange();
        /// <summary>
        /// Takes a cancellation token so that a caller can abandon a serial-number scan of the
        /// given path; the result comes back as a string.
        /// </summary>
        Task<string> ScanForSerialNumberAsync(string path, CancellationToken token);
    }
}
