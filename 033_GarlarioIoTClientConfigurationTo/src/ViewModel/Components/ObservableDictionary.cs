using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Garlario.IoT.Client.ConfigurationTool.ViewModel.Components
{
    /// <summary>
    /// Key-value pairs in insertion order that a view can bind to; setting a new key adds a pair,
    /// setting an existing key updates its value.
    /// </summary>
    public class ObservableDictionary<TKey, TValue> : ObservableCollection<ObservableKeyValuePair<TKey, TValue>>
    {
        public ObservableDictionary()
        {
        }

        public ObservableDictionary(IDictionary<TKey, TValue> dictionary)
        {
            foreach (var pair in dictionary)
            {
                this[pair.Key] = pair.Value;
            }
        }

        public TValue this[TKey key]
        {
            get => this.First(pair => EqualityComparer<TKey>.Default.Equals(pair.Key, key)).Value;
            set
            {
                var existing = this.FirstOrDefault(pair => EqualityComparer<TKey>.Default.Equals(pair.Key, key));
                if (existing == null)
                {
                    Add(new ObservableKeyValuePair<TKey, TValue>(key, value));
                }
                else
                {
                    existing.Value = value;
                }
            }
        }
    }
}
