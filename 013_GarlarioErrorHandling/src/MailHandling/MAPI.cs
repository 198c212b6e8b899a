/*
 * Sends a mail through Simple MAPI. AddRecipientTo collects "to" recipients in a list that
 * persists across calls. SendMailPopup then copies them into one unmanaged block laid out as an
 * array of MapiRecipDesc. It calls MAPISendMail with the logon-UI and dialog flags, so the mail
 * program opens with the mail filled in. The strings and the block are always released in the
 * finally block, including when MAPI reports an error.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Garlario.ErrorHandling.MailHandling
{
    /// <summary>
    /// Sends a mail through Simple MAPI (mapi32.dll), showing the mail program's window.
    /// </summary>
    internal class MAPI
    {
        private const int MAPI_TO = 1;
        private const int MAPI_LOGON_UI = 0x00000001;
        private const int MAPI_DIALOG = 0x00000008;

        /// <summary>
        /// Sequential layout with ANSI strings, so the class marshals field by field in the order
        /// of the native message structure.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public int reserved;
            public string subject;
            public string noteText;
            public string messageType;
            public string dateReceived;
            public string conversationID;
            public int flags;
            public IntPtr originator;
            public int recipCount;
            public IntPtr recips;
            public int fileCount;
            public IntPtr files;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiRecipDesc
        {
            public int reserved;
            public int recipClass;
            public string name;
            public string address;
            public int eIDSize;
            public IntPtr entryID;
        }

        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

        /// <summary>
        /// Kept for the lifetime of the instance; each SendMailPopup call includes every recipient
        /// added so far.
        /// </summary>
        private readonly List<MapiRecipDesc> _recipients = new List<MapiRecipDesc>();

        public void AddRecipientTo(string email)
        {
            MapiRecipDesc recipient = new MapiRecipDesc();
            // Every recipient added here is a "to" recipient; the e-mail text is stored in the
            // name field.
            recipient.recipClass = MAPI_TO;
            recipient.name = email;
            _recipients.Add(recipient);
        }

        /// <summary>
        /// Opens the mail program with the mail; throws when MAPI reports an error (other than
        /// the user cancelling).
        /// </summary>
        public void SendMailPopup(string subject, string body)
        {
            MapiMessage message = new MapiMessage();
            message.subject = subject;
            message.noteText = body;

            // The unmanaged size of one recipient; all recipients are packed back to back in one
            // block.
            int size = Marshal.SizeOf(typeof(MapiRecipDesc));
            IntPtr recipients = Marshal.AllocHGlobal(size * _recipients.Count);
            try
            {
                for (int i = 0; i < _recipients.Count; i++)
                {
                    // Recipient i is written at offset i times size; for example, the third
                    // recipient starts at base plus 2 times size. false means the block holds no
                    // earlier structure that would need freeing first.
                    Marshal.StructureToPtr(_recipients[i], new IntPtr(recipients.ToInt64() + i * size), false);
                }
                message.recipCount = _recipients.Count;
                message.recips = recipients;

                // A zero session lets MAPI log on by itself, and MAPI_LOGON_UI allows a logon
                // prompt; MAPI_DIALOG shows the compose window instead of sending directly.
                int result = MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MAPI_LOGON_UI | MAPI_DIALOG, 0);
                // 0 = success, 1 = user abort
                if (result > 1)
                {
                    throw new Exception("MAPISendMail failed with error " + result);
                }
            }
            finally
            {
                for (int i = 0; i < _recipients.Count; i++)
                {
                    // DestroyStructure frees the unmanaged strings that StructureToPtr allocated
                    // for each recipient, before the block itself is freed.
                    Marshal.DestroyStructure(new IntPtr(recipients.ToInt64() + i * size), typeof(MapiRecipDesc));
                }
                Marshal.FreeHGlobal(recipients);
            }
        }
    }
}
