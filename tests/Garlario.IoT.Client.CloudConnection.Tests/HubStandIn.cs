/*
 * Gives tests a hub made of folders. The constructor creates a unique temp root and publishes it
 * through the process-wide GARLARIO_IOTHUB_ROOT variable. Connect stores an instrument id and a
 * connection string that name HubName and DeviceId, so the device folder under that root is where
 * sent/ and inbox/ are read and written. SentMessages reads back what landed in sent/, and
 * DropIntoInbox places a message in inbox/. Dispose puts the set-aside message stores back and
 * deletes the root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.IoT.Client.ConfigurationManagement.Contracts.Models;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.IoT.Client.CloudConnection.Tests
{
    /// <summary>
    /// The hub of the device SDK stand-in: a temp folder with a folder per hub and device (sent/,
    /// inbox/). 016's message stores lie at a fixed place under %ProgramData% (on Mono /usr/share);
    /// they are set aside meanwhile.
    /// </summary>
    internal sealed class HubStandIn : IDisposable
    {
        public const string HubName = "test-hub.example";
        public const string DeviceId = "D300-1234.8";

        /// <summary>
        /// This is a field initializer, so the message stores are moved aside before the
        /// constructor body runs. They stay aside until Dispose.
        /// </summary>
        private readonly PathsSetAside _messageStores = new PathsSetAside(new[]
        {
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Garlario", "DataStore", "IoT-Client", "IoT.Client.CloudConnection.Contracts")
        });

        public HubStandIn()
        {
            // The "N" format gives 32 hex digits with no dashes, so each instance gets a root of
            // its own.
            Root = Path.Combine(Path.GetTempPath(), "HubStandIn-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Root);
            // The variable is set for the whole process, so it stays in effect until another
            // instance overwrites it.
            Environment.SetEnvironmentVariable("GARLARIO_IOTHUB_ROOT", Root);
        }

        public string Root { get; }

        /// <summary>
        /// Joins the same host and device that Connect writes into the connection string, giving
        /// Root/test-hub.example/D300-1234.8.
        /// </summary>
        public string DeviceFolder => Path.Combine(Root, HubName, DeviceId);

        /// <summary>
        /// Stores what the registration leaves: the instrument id and the device connection string
        /// of this hub.
        /// </summary>
        public static IConnectionSettingsRepository Connect(IContainer container)
        {
            // The type, serial number and size here agree with DeviceId: D300, 1234 and 8 against
            // "D300-1234.8".
            container.Resolve<IConfigurationManagementRepository>().InstrumentId = new InstrumentId { Type = "D300", SerialNumber = "1234", Size = 8 };
            var settings = container.Resolve<IConnectionSettingsRepository>();
            settings.Data.OrgManagementInstrumentConnectionString = $"HostName={HubName};DeviceId={DeviceId};SharedAccessKey=c3WfihRoqH8sn6F0";
            // A failed save throws at once, so a test never runs on without a stored connection
            // string.
            if (!settings.TrySaveChanges(1))
            {
                throw new InvalidOperationException("connection settings not saved");
            }

            return settings;
        }

        public List<string> SentMessages()
        {
            var sent = Path.Combine(DeviceFolder, "sent");
            return Directory.Exists(sent)
                ? Directory.GetFiles(sent, "*.json").OrderBy(x => x, StringComparer.Ordinal).Select(File.ReadAllText).ToList()
                : new List<string>();
        }

        public void DropIntoInbox(string name, string message)
        {
            var inbox = Path.Combine(DeviceFolder, "inbox");
            Directory.CreateDirectory(inbox);
            // The message is written under a .tmp name and then renamed. A reader matching the
            // final name therefore only ever finds a complete file.
            File.WriteAllText(Path.Combine(inbox, name + ".tmp"), message);
            File.Move(Path.Combine(inbox, name + ".tmp"), Path.Combine(inbox, name));
        }

        public void Dispose()
        {
            _messageStores.Dispose();
            // An IOException, for example from a file still held open, is swallowed so that
            // disposal does not fail. The root folder is then left behind.
            try
            {
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
