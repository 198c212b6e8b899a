/*
 * Contract for a status model holding an observable string dictionary and a button label.
 * RetrieveStatus returns a success flag, and the event passes a string-to-bool dictionary to its
 * subscribers.
 */
using System;
using System.Collections.Generic;
using Garlario.IoT.Client.ConfigurationTool.ViewModel.Components;

namespace Garlario.IoT.Client.ConfigurationTool.Model
{
    public interface IStatusModel : IModel
    {
        event Action<Dictionary<string, bool>> UrlStatusRetrievedAction;
        ObservableDictionary<string, string> Status { get; set; }
        string ButtonLabel { get; set; }
        bool RetrieveStatus();
    }
}
