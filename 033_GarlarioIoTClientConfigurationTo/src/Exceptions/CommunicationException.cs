using System;

namespace Garlario.IoT.Client.ConfigurationTool.Exceptions
{
    /// <summary>
    /// A failed exchange with the cloud or the running IoT client; Title is the caption to show
    /// with the message.
    /// </summary>
    [Serializable]
    public class CommunicationException : Exception
    {
        public CommunicationException(string message) : base(message)
        {
        }

        public CommunicationException(string title, string message) : base(message)
        {
            Title = title;
        }

        public string Title { get; }
    }
}
