using System;
using System.Runtime.InteropServices;
using System.Text;

namespace PELTELOR.ElreVia.Frame
{
    /// <summary>
    /// Eine interne static Klasse, die die Authentifizierung darstellt.
    /// </summary>
    internal static class Authentication
    {
        /// <summary>
        /// Die NativeMethode, die die Authentifizierung/den Prompt behandelt.
        /// <auf-doku ref="credui.dll:CredUIPromptForCredentials"/>
        /// </summary>
        /// <param name="pUiInfo">Ein Kontext indem alle Credentials enthalten sind, das aufrufende Control, sowie die Texte für Caption und Messages.</param>
        /// <param name="targetName">Name des Servers, gegen den Authentifiziert wird.</param>
        /// <param name="notUsedHere1">Not Used Here.</param>
        /// <param name="notUsedHere2">Not Used Here.</param>
        /// <param name="userName">Benutzname, wenn die Authentifizierung gelingt.</param>
        /// <param name="maxUserName">Maximale Länge des Benutzernamens.</param>
        /// <param name="password">Passwort, wenn die Authentifizierung gelingt.</param>
        /// <param name="maxPassword">Maximale Länge des Passworts.</param>
        /// <param name="pfSave">Gibt an, ob die Anmeldeinformationen gespeichert werden sollen.</param>
        /// <param name="flags">Die Flags für den Prompt.</param>
        /// <returns>Returnwert abhängig ob die Authentifizierung gelingt.</returns>
        [DllImport("credui.dll", CharSet = CharSet.Auto)]
        private static extern CredUIReturnCodes CredUIPromptForCredentials(
            ref CREDUI_INFO pUiInfo,
            string targetName,
            IntPtr notUsedHere1,
            int notUsedHere2,
            StringBuilder userName,
            int maxUserName,
            StringBuilder password,
            int maxPassword,
            [MarshalAs(UnmanagedType.Bool)] ref bool pfSave,
            CREDUI_FLAGS flags);

        /// <summary>
        /// Die NativeMethode, die bestätigt, ob die zuvor abgefragten Anmeldeinformationen gültig sind und gespeichert werden sollen.
        /// <auf-doku ref = "credui.dll:CredUIConfirmCredentials"/>
        /// </summary>
        /// <param name="targetName">Name des Servers, gegen den Authentifiziert wird.</param>
        /// <param name="confirm">Wenn true, sind die Anmeldeinformationen gültig und werden gespeichert. Wenn false, werden sie verworfen.</param>
        /// <returns>Returnwert abhängig ob die Authentifizierung gelingt.</returns>
        [DllImport("credui.dll", CharSet = CharSet.Auto)]
        private static extern CredUIReturnCodes CredUIConfirmCredentials(string targetName, [MarshalAs(UnmanagedType.Bool)] bool confirm);

        /// <summary>
        /// Ein Prompt für die Eingabe eines Benutzernamens und Passwortes, sowie der Möglichkeit den Prompt automatisch zu öffnen oder das Credential zu speichern.
        /// </summary>
        /// <param name="hwndParent">Das Handle eines Owner-Windows für den Dialog-Fenster.</param>
        /// <param name="targetName">Name des Servers, gegen den Authentifiziert wird.</param>
        /// <param name="captionText">Caption Text des Fensters.</param>
        /// <param name="messageText">Conntent-Text des Fensters.</param>
        /// <param name="showAlways">Gibt an, ob der Dialog immer angezeigt werden soll.</param>
        /// <param name="saveAlways">Bei <c>false</c> kann der Anwender entscheiden, ob die Anmeldeinformationen gespeichert werden sollen.</param>
        /// <param name="user">Benutzername, wenn die Authentifizierung gelingt.</param>
        /// <param name="password">Passwort, wenn die Authentifizierung gelingt.</param>
        /// <returns>Returnwert abhängig ob die Authentifizierung gelingt.</returns>
        internal static bool PromptForPassword(IntPtr hwndParent, string targetName, string captionText, string messageText, bool showAlways, bool saveAlways, out string user, out string password)
        {
            // The lengths passed to the native call must not exceed the StringBuilder capacities,
            // because the dialog writes into these buffers.
            int iMaxUser = 100;
            int iMaxPassword = 100;
            StringBuilder userBuilder = new StringBuilder(iMaxUser);
            StringBuilder passwordBuilder = new StringBuilder(iMaxPassword);

            // CREDUI_INFO is marshaled by field order, with the message before the caption.
            // Assigning by name is fine, but the struct's field order must stay as it is.
            var info = new CREDUI_INFO();
            // The native side reads cbSize to recognise the struct. Marshal.SizeOf gives the
            // unmanaged size, which differs from the managed one.
            info.cbSize = Marshal.SizeOf(info);
            info.hwndParent = hwndParent;
            info.pszCaptionText = captionText;
            info.pszMessageText = messageText;

            // This is passed by reference: the dialog reads it as the initial state of the save
            // check box and writes back the user's choice.
            bool bSave = false;
            // With EXPECT_CONFIRMATION, a credential marked for saving is stored only after
            // CredUIConfirmCredentials is called with true.
            CREDUI_FLAGS eFlags = CREDUI_FLAGS.EXPECT_CONFIRMATION | CREDUI_FLAGS.GENERIC_CREDENTIALS;
            if (showAlways)
            {
                eFlags |= CREDUI_FLAGS.ALWAYS_SHOW_UI;
            }             
            // PERSIST and SHOW_SAVE_CHECK_BOX are alternatives here: either saving is forced, or
            // the user decides through the check box.
            if (saveAlways)
            {
                eFlags |= CREDUI_FLAGS.PERSIST;
            }             
            else
            {
                eFlags |= CREDUI_FLAGS.SHOW_SAVE_CHECK_BOX;
            }
            
            // This is preset to cancelled, so an exception from the native call makes the method
            // return false.
            CredUIReturnCodes eRetCode = CredUIReturnCodes.ERROR_CANCELLED;
            try
            {
                eRetCode = CredUIPromptForCredentials(ref info, targetName, IntPtr.Zero, 0, userBuilder, iMaxUser, passwordBuilder, iMaxPassword, ref bSave, eFlags);
                // The buffers are read whatever the return code, so on cancel or error the outputs
                // may be empty or partial.
                user = userBuilder.ToString();
                password = passwordBuilder.ToString();

                // The credential is confirmed only when the save box ended up checked and the
                // prompt returned without error.
                if (bSave && eRetCode == CredUIReturnCodes.NO_ERROR)
                {
                    CredUIConfirmCredentials(targetName, true);
                }
            }
            catch
            {
                // C# requires out parameters to be assigned on every path, so the exception path
                // also reads the buffers.
                user = userBuilder.ToString();
                password = passwordBuilder.ToString();
            }

            // Only NO_ERROR counts as success. Cancel and every other code give false.
            return eRetCode == CredUIReturnCodes.NO_ERROR;
        }

        /// <summary>
        /// Enumeration of the CredUI Flags.
        /// <auf-doku ref="https://docs.microsoft.com/en-us/windows/desktop/api/wincred/ns-wincred-_creduiinfoa"/>
        /// <auf-doku ref="https://stackoverflow.com/questions/26404331/how-to-call-credui-function"/>
        /// </summary>
        [Flags]
        private enum CREDUI_FLAGS
        {
            /// <summary>
            /// Weist den Benutzer darauf hin, dass die Anmeldeinformationen nicht ausreichen.
            /// </summary>
            INCORRECT_PASSWORD = 0x01,

            /// <summary>
            /// Gibt an, dass die Anmeldung als DO_NOT_PERSIST behandelt wird und auf keinen Fall persistent ist.
            /// </summary>
            DO_NOT_PERSIST = 0x02,

            /// <summary>
            /// Gibt an, dass die Auswahlliste mit Administratorkonten gefüllt wird.
            /// </summary>
            REQUEST_ADMINISTRATOR = 0x04,

            /// <summary>
            /// Gibt an, dass Zertifikate nicht in der Auswahlliste angezeigt werden.
            /// </summary>
            EXCLUDE_CERTIFICATES = 0x08,

            /// <summary>
            /// Gibt an, dass nur Zertifikate in der Auswahlliste angezeigt werden.
            /// </summary>
            REQUIRE_CERTIFICATE = 0x10,

            /// <summary>
            /// Gibt an, dass der Dialog ein Kontrollkästchen zum Speichern der Anmeldeinformationen anzeigt.
            /// </summary>
            SHOW_SAVE_CHECK_BOX = 0x40,

            /// <summary>
            /// Gibt an, dass der Dialog auch dann angezeigt wird, wenn bereits gespeicherte Anmeldeinformationen vorhanden sind.
            /// </summary>
            ALWAYS_SHOW_UI = 0x80,
            
            /// <summary>
            /// Gibt an, dass nur Smartcard-Anmeldeinformationen angezeigt werden.
            /// </summary>
            REQUIRE_SMARTCARD = 0x100,

            /// <summary>
            /// Gibt an, dass die Anmeldeinformationen nur für ein Kennwort sind.
            /// Verwendung mit <see cref="GENERIC_CREDENTIALS"/> oder <see cref="USERNAME_TARGET_CREDENTIALS"/>.
            /// </summary>
            PASSWORD_ONLY_OK = 0x200,
            
            /// <summary>
            /// Gibt an, dass der eingegebene Benutzername auf ein gültiges Format geprüft wird.
            /// </summary>
            VALIDATE_USERNAME = 0x400,
            
            /// <summary>
            /// Gibt an, dass ein Benutzername ohne Domäne um die Domäne des Zielnamens ergänzt wird.
            /// </summary>
            COMPLETE_USERNAME = 0x800,

            /// <summary>
            /// Gibt an, dass kein Kontrollkästchen angezeigt wird und die Anmeldeinformationen gespeichert werden, als wäre es ausgewählt.
            /// </summary>
            PERSIST = 0x1000,
            
            /// <summary>
            /// Gibt an, dass die Anmeldeinformationen Server-Anmeldeinformationen sind.
            /// </summary>
            SERVER_CREDENTIAL = 0x4000,

            /// <summary>
            /// Gibt an, dass der Aufruf CredUIConfirmCredentials aufgerufen werden soll.
            /// </summary>
            EXPECT_CONFIRMATION = 0x20000,

            /// <summary>
            /// Gibt an, dass allgemeine (generische) Anmeldeinformationen abgefragt werden.
            /// </summary>
            GENERIC_CREDENTIALS = 0x40000,
            
            /// <summary>
            /// Gibt an, dass der übergebene Anmeldedatensatz nur eine Mehrfachanmeldung darstellt und nur Benutzernamen anstelle vollständiger Anmeldeinformationen enthält.
            /// Dieses Flag kann nicht mit der CREDUI_FLAGS_PERSIST oder CREDUI_FLAGS_SERVER_CREDENTIAL Flag spezifiziert werden.
            /// </summary>
            USERNAME_TARGET_CREDENTIALS = 0x80000,

            /// <summary>
            /// Gibt an, dass der übergebene Benutzername nicht geändert werden kann.
            /// </summary>
            KEEP_USERNAME = 0x100000
        }

        /// <summary>
        /// Eine Enumeration von Returnwerten beim erneuten Login-/Passwortversuch.
        /// </summary>
        public enum CredUIReturnCodes
        {
            /// <summary>
            /// Kein Fehler.
            /// </summary>
            NO_ERROR = 0,

            /// <summary>
            /// Fehler, da der Benutzer die Ausführung abgebrochen hat.
            /// </summary>
            ERROR_CANCELLED = 1223,

            /// <summary>
            /// Fehler, da die LogonSession nicht existiert oder nicht verfügbar ist.
            /// </summary>
            ERROR_NO_SUCH_LOGON_SESSION = 1312,

            /// <summary>
            /// Fehler, da die Object nicht gefunden wurde.
            /// </summary>
            ERROR_NOT_FOUND = 1168,

            /// <summary>
            /// Fehler, da der Anmeldename ungültig ist.
            /// </summary>
            ERROR_INVALID_ACCOUNT_NAME = 1315,

            /// <summary>
            /// Fehler, da der Puffer zu klein ist.
            /// </summary>
            ERROR_INSUFFICIENT_BUFFER = 122,

            /// <summary>
            /// Fehler, da der Parameter falsch ist.
            /// </summary>
            ERROR_INVALID_PARAMETER = 87,

            /// <summary>
            /// Fehler, wegen ungültiger Flags.
            /// </summary>
            ERROR_INVALID_FLAGS = 1004,

            /// <summary>
            /// Fehlerhaftes Argument.
            /// </summary>
            ERROR_BAD_ARGUMENTS = 160
        }

        /// <summary>
        /// Structure für das Informationsobjekt.
        /// <auf-doku ref="https://docs.microsoft.com/en-us/windows/desktop/api/wincred/ns-wincred-_creduiinfoa"/>
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct CREDUI_INFO
        {
            /// <summary>
            /// Größe der*bytes* der <see cref="CREDUI_INFO"/> Structure.
            /// </summary>
            public int cbSize;

            /// <summary>
            /// Handle des Owner-Windows für den Dialog.
            /// </summary>
            public IntPtr hwndParent;

            /// <summary>
            /// Message des zu erzeugenden Dialogs.
            /// </summary>
            public string pszMessageText;

            /// <summary>
            /// Caption des zu erzeugenden Dialogs.
            /// </summary>
            public string pszCaptionText;

            /// <summary>
            /// Handle eines Bitmaps, welches in der oberen, linken Ecke des Dialogs angezeigt wird.
            /// </summary>
            public IntPtr hbmBanner;
        }
    }
}
