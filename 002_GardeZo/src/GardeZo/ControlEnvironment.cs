/*
 * Holds one signed-in user's session state and database settings, and provides the data-access,
 * editor-binding, layout and encryption helpers that the forms share. Connection strings are
 * rebuilt on every read from the server, database, credential and authentication fields.
 * GetSQLConnection either creates a new SqlConnection or returns the stored one, depending on
 * CommunicationMethod, and GetSQLCommand attaches whichever connection was stored last, so helpers
 * that keep that binding must call GetSQLConnection first. System setup values and permission
 * tables are read once and cached until a refresh is asked for, while case, service, customer and
 * client names are looked up lazily and cleared when their IDs change. Background fills show a
 * loading panel kept in the target control's Tag, and the text encode/decode pairs all use a
 * PasswordDeriveBytes key with Rijndael in CBC mode and Base64 on the encrypted side.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraSpellChecker;
namespace GardeZo
{
	/// <summary>
	/// One instance carries the whole session, and its methods read these fields directly, so
	/// server, database, credentials, IsAzure and CommunicationMethod must be set before any
	/// database helper runs.
	/// </summary>
	public class ControlEnvironment : BaseObject
	{
		/// <summary>
		/// SQLServer starts at 1, so Windows is 2; the connection-string builders test only for
		/// SQLServer, and any other value, including 0, produces integrated security.
		/// </summary>
		public enum AuthenticationType
		{
			SQLServer = 1,
			Windows
		}

		/// <summary>
		/// The Licence property starts at GroupedProfessional until a caller sets another value.
		/// </summary>
		public enum CALLEDORLicence
		{
			SingleStandard,
			SingleProfessional,
			GroupedStandard,
			GroupedProfessional
		}

		/// <summary>
		/// FillDataSetAsync calls this through Control.Invoke with the DataSet it filled, so the
		/// handler always runs on the control's UI thread.
		/// </summary>
		public delegate void DelegateContinue(DataSet GridData);

		/// <summary>
		/// The private delegates let the loading-panel methods re-invoke themselves on the
		/// control's thread when they are called from the background fill thread.
		/// </summary>
		private delegate void delegateShowLoadingPanel(Control control);

		private delegate void delegateRegisterHandlers(Control control);

		private delegate void delegateHideLoadingPanel(Control control);

		private delegate void delegateRelocateLoadingPanel(Control control, LoadingPanel fLoadingPanel);

		private bool blLoggedIn;

		/// <summary>
		/// Defaults to 3; ProvjeriLogin overwrites it from the login result and rejects values
		/// outside 0 to 3.
		/// </summary>
		private int intAccountLevel = 3;

		private int intAccountNo;

		private bool blIsHosted;

		/// <summary>
		/// Read by GetSQLConnection: 1 returns the stored scMain, while 0 or any other value
		/// creates a new connection.
		/// </summary>
		private int intCommunicationMethod;

		private int intLanguageID;

		private bool blMultiLngSupport;

		private bool blContractor;

		private bool blIsExternalWindowsAutherntication;

		private bool blUseLoginCredentialsForExternal;

		private bool blExternalActive;

		/// <summary>
		/// Becomes CommandTimeout in GetSQLCommand; left at 0, SqlClient waits for a command with
		/// no time limit.
		/// </summary>
		private int intExecutionTimeOut;

		/// <summary>
		/// Each wrapping helper overwrites this with the exception it is about to throw, so it
		/// holds only the most recent failure.
		/// </summary>
		private ApplicationException BLException;

		private string strUserName = "";

		private string strDisplayName = "";

		private string strUserEMail = "";

		private string strPassword = "";

		private int intRoleID = -1;

		private string strRole = "";

		/// <summary>
		/// The Language setter stores values upper-cased, and the default is already in that form.
		/// </summary>
		private string strLanguage = "EN-CA";

		private int intCaseID = -1;

		private int intServiceID = -1;

		private string strCaseTag = "Case";

		private string strServiceTag = "Service";

		private int intUserID = -1;

		private string strDatabaseName = "";

		private string strServerName = "";

		/// <summary>
		/// Seconds used only in the non-Azure branch of ConnectionString; the Azure branch always
		/// writes 30.
		/// </summary>
		private int intConnectionTimeOut = 15;

		/// <summary>
		/// Seconds used by the non-Quick external builders outside Azure; the Quick variants write
		/// 3 instead.
		/// </summary>
		private int intExtrenalConnectionTimeOut = 5;

		private int intExtrenalIntegrationType = -1;

		private string strExternalUserName = "";

		private string strExternalPassword = "";

		private string strExternalServerName = "";

		private string strExternalServerDBName = "";

		private string strExternalServerDBNameSecondary = "";

		private int intPacketSize = 8000;

		private AuthenticationType atAuth = AuthenticationType.SQLServer;

		/// <summary>
		/// The connection most recently produced by GetSQLConnection; GetSQLCommand attaches it to
		/// every new command.
		/// </summary>
		private SqlConnection scMain;

		private bool blIN;

		private bool blOUT;

		private int intServiceNote = -1;

		private int intCaseNote = -1;

		private bool blSenior;

		private string strServiceName = "";

		private string strCustomerName = "";

		private string strClientName = "";

		private int intRemoteClientID;

		private bool isDev;

		private string strRemoteConnectionString = "";

		private string strRemoteID = "";

		/// <summary>
		/// Stays -1 until ProvjeriLogin parses an expiry value; a negative parsed value makes that
		/// login fail.
		/// </summary>
		private int intExpires = -1;

		private int _SessionID = -1;

		public bool IsRestoring;

		private int equipmentID = -1;

		private int customerID = -1;

		/// <summary>
		/// Cache of the whole setup-system table, loaded by GetCALLEDORSystemParameter and dropped
		/// by ClearSetupSystemCache.
		/// </summary>
		private DataSet dsSystemSetup;

		private bool blPermissionsDisabled;

		/// <summary>
		/// Defaults to true, so every connection-string builder uses the tcp/encrypted form unless
		/// a caller clears it first.
		/// </summary>
		public bool IsAzure = true;

		private int intClientID = -1;

		private VisualAttributes _ViAt;

		/// <summary>
		/// These two hold the dictionaries built by the last LoadDictionaries run; both are also
		/// added to sharedDictionaryStorage.
		/// </summary>
		private HunspellDictionary dictionaryToLoad;

		private SpellCheckerCustomDictionary customDictionaryToLoad;

		private SharedDictionaryStorage sharedDictionaryStorage;

		/// <summary>
		/// Cached checker; once it is non-null, LoadDictionaries returns it without rebuilding
		/// anything.
		/// </summary>
		private SpellChecker spellChecker;

		private Icon icApplicationIcon;

		private string strDisplayNameLF;

		private string _LicensedTo = "<NOT LICENSED>";

		public byte[] ActiveSignature;

		/// <summary>
		/// Holds the string last built by ConnectionString; the getter rebuilds it on every read.
		/// </summary>
		private string _connString;

		public string DMFSAddress;

		public string DMFSComputerName;

		/// <summary>
		/// Filled once by SetThumbprint and read by customXertificateValidation, which cannot
		/// succeed while this is null.
		/// </summary>
		public SecureString DMFSThumbprint;

		private string strServicesAllowed = "";

		private bool singleUser = true;

		private CALLEDORLicence calledorLicence = CALLEDORLicence.GroupedProfessional;

		/// <summary>
		/// Reading calls LoadDictionaries, which builds the checker on first use; setting null
		/// forces a rebuild on the next read.
		/// </summary>
		public SpellChecker SpellChecker
		{
			get
			{
				return LoadDictionaries();
			}
			set
			{
				spellChecker = value;
			}
		}

		private bool blCaseClosed { get; set; }

		public string RemoteConnectionString
		{
			get
			{
				return strRemoteConnectionString;
			}
			set
			{
				strRemoteConnectionString = value;
			}
		}

		public string RemoteID
		{
			get
			{
				return strRemoteID;
			}
			set
			{
				strRemoteID = value;
			}
		}

		public int RemoteClientID
		{
			get
			{
				return intRemoteClientID;
			}
			set
			{
				intRemoteClientID = value;
			}
		}

		public string DatabaseTablePrefix { get; set; }

		public Icon ApplicationIcon
		{
			get
			{
				return icApplicationIcon;
			}
			set
			{
				icApplicationIcon = value;
			}
		}

		public bool PermissionsDisabled
		{
			get
			{
				return blPermissionsDisabled;
			}
			set
			{
				blPermissionsDisabled = value;
			}
		}

		public bool IsHosted
		{
			get
			{
				return blIsHosted;
			}
			set
			{
				blIsHosted = value;
			}
		}

		public int AccountNo
		{
			get
			{
				return intAccountNo;
			}
			set
			{
				intAccountNo = value;
			}
		}

		public int Expires
		{
			get
			{
				return intExpires;
			}
			set
			{
				intExpires = value;
			}
		}

		public bool IsDev
		{
			get
			{
				return isDev;
			}
			set
			{
				isDev = value;
			}
		}

		public int SessionID
		{
			get
			{
				return _SessionID;
			}
			set
			{
				_SessionID = value;
			}
		}

		public int AccountLevel
		{
			get
			{
				return intAccountLevel;
			}
			set
			{
				intAccountLevel = value;
			}
		}

		public bool LoggedIn
		{
			get
			{
				return blLoggedIn;
			}
			set
			{
				blLoggedIn = value;
			}
		}

		public string UserName
		{
			get
			{
				return strUserName;
			}
			set
			{
				strUserName = value;
			}
		}

		public string ExternalUserName
		{
			get
			{
				return strExternalUserName;
			}
			set
			{
				strExternalUserName = value;
			}
		}

		public string ExternalPassword
		{
			get
			{
				return strExternalPassword;
			}
			set
			{
				strExternalPassword = value;
			}
		}

		public string UserDisplayName
		{
			get
			{
				return strDisplayName;
			}
			set
			{
				strDisplayName = value;
			}
		}

		public string UserDisplayNameLF
		{
			get
			{
				return strDisplayNameLF;
			}
			set
			{
				strDisplayNameLF = value;
			}
		}

		public string UserEMail
		{
			get
			{
				return strUserEMail;
			}
			set
			{
				strUserEMail = value;
			}
		}

		public string Password
		{
			get
			{
				return strPassword;
			}
			set
			{
				strPassword = value;
			}
		}

		public string DatabaseName
		{
			get
			{
				return strDatabaseName;
			}
			set
			{
				strDatabaseName = value;
			}
		}

		public string ServerName
		{
			get
			{
				return strServerName;
			}
			set
			{
				strServerName = value;
			}
		}

		public string ExternalDatabaseName
		{
			get
			{
				return strExternalServerDBName;
			}
			set
			{
				strExternalServerDBName = value;
			}
		}

		public string ExternalSecondaryDatabaseName
		{
			get
			{
				return strExternalServerDBNameSecondary;
			}
			set
			{
				strExternalServerDBNameSecondary = value;
			}
		}

		public string ExternalServerName
		{
			get
			{
				return strExternalServerName;
			}
			set
			{
				strExternalServerName = value;
			}
		}

		public bool IsExternalWindowsAutherntication
		{
			get
			{
				return blIsExternalWindowsAutherntication;
			}
			set
			{
				blIsExternalWindowsAutherntication = value;
			}
		}

		public bool UseLoginCredentialsForExternal
		{
			get
			{
				return blUseLoginCredentialsForExternal;
			}
			set
			{
				blUseLoginCredentialsForExternal = value;
			}
		}

		public bool ExternalIsActive
		{
			get
			{
				return blExternalActive;
			}
			set
			{
				blExternalActive = value;
			}
		}

		public AuthenticationType LoginAuthenticationType
		{
			get
			{
				return atAuth;
			}
			set
			{
				atAuth = value;
			}
		}

		public int ConnectionTimeOut
		{
			get
			{
				return intConnectionTimeOut;
			}
			set
			{
				intConnectionTimeOut = value;
			}
		}

		public int ExternalConnectionTimeOut
		{
			get
			{
				return intExtrenalConnectionTimeOut;
			}
			set
			{
				intExtrenalConnectionTimeOut = value;
			}
		}

		public int ExtrenalIntegrationType
		{
			get
			{
				return intExtrenalIntegrationType;
			}
			set
			{
				intExtrenalIntegrationType = value;
			}
		}

		public int PacketSize
		{
			get
			{
				return intPacketSize;
			}
			set
			{
				intPacketSize = value;
			}
		}

		public int ExecutionTimeOut
		{
			get
			{
				return intExecutionTimeOut;
			}
			set
			{
				intExecutionTimeOut = value;
			}
		}

		public bool IN
		{
			get
			{
				return blIN;
			}
			set
			{
				blIN = value;
			}
		}

		public bool OUT
		{
			get
			{
				return blOUT;
			}
			set
			{
				blOUT = value;
			}
		}

		public int EquipmentID
		{
			get
			{
				return equipmentID;
			}
			set
			{
				if (equipmentID == value)
				{
					return;
				}
				equipmentID = value;
			}
		}

		public int CustomerID
		{
			get
			{
				return customerID;
			}
			set
			{
				if (customerID == value)
				{
					return;
				}
				customerID = value;
			}
		}

		public VisualAttributes ViAt
		{
			get
			{
				return _ViAt;
			}
			set
			{
				_ViAt = value;
			}
		}

		public bool Senior
		{
			get
			{
				return blSenior;
			}
			set
			{
				blSenior = value;
			}
		}

		public int CaseNoteID
		{
			get
			{
				return intCaseNote;
			}
			set
			{
				intCaseNote = value;
			}
		}

		public int ServiceNoteID
		{
			get
			{
				return intServiceNote;
			}
			set
			{
				intServiceNote = value;
			}
		}

		/// <summary>
		/// Rebuilt on every read from the current server, database, credential and timeout fields,
		/// so changes to those fields take effect on the next GetSQLConnection.
		/// </summary>
		public string ConnectionString
		{
			get
			{
				// The non-Azure form honours LoginAuthenticationType and the configurable connect
				// timeout.
				if (!IsAzure)
				{
					_connString = "Data Source=" + strServerName + ";Initial Catalog=" + strDatabaseName;
					if (atAuth == AuthenticationType.SQLServer)
					{
						// SqlConnectionStringBuilder emits the user and password pair, quoting any
						// value that contains separators such as ';', so the pair can be appended
						// to the hand-built part.
						_connString = _connString + ";" + new SqlConnectionStringBuilder { UserID = strUserName, Password = strPassword }.ConnectionString;
					}
					else
					{
						_connString += ";integrated security=SSPI;persist security info=False;Trusted_Connection=Yes";
					}
					// MultipleActiveResultSets lets several readers stay open on one connection,
					// which matters when CommunicationMethod 1 shares scMain.
					_connString = _connString + ";MultipleActiveResultSets=True;Asynchronous Processing=true;Connect Timeout=" + intConnectionTimeOut.ToString();
				}
				else
				{
					// The Azure form ignores LoginAuthenticationType and intConnectionTimeOut,
					// fixes port 1433 and a 30-second timeout, and appends "@" plus the server
					// name up to its first dot to the user, e.g. server "abc.def" gives user
					// "name@abc".
					_connString = "Server=tcp:" + strServerName + ",1433;Database=" + strDatabaseName + ";" + new SqlConnectionStringBuilder { UserID = strUserName + "@" + GetServerNameHelper(strServerName), Password = strPassword }.ConnectionString + ";Trusted_Connection=False;Encrypt=True;Connection Timeout=30;MultipleActiveResultSets=True;Asynchronous Processing=true";
				}
				return _connString;
			}
		}

		/// <summary>
		/// Setting ClientID also recomputes RemoteClientID whenever RemoteID is not empty, so
		/// RemoteID must be set first for the derived value to include it.
		/// </summary>
		public int ClientID
		{
			get
			{
				return intClientID;
			}
			set
			{
				intClientID = value;
				if (RemoteID != string.Empty)
				{
					RemoteClientID = GenerateRemoteClientID();
				}
			}
		}

		public string LicensedTo
		{
			get
			{
				return _LicensedTo;
			}
			set
			{
				_LicensedTo = value;
			}
		}

		/// <summary>
		/// Sums the character codes of the digits 1 to 9 found in RemoteID followed by ClientID,
		/// then appends the sum's last digit to ClientID. For example, RemoteID "A1" and ClientID 5
		/// give "A15"; '1' (49) plus '5' (53) is 102, its last digit is 2, and the result is 52.
		/// </summary>
		private int GenerateRemoteClientID()
		{
			int intSum = 0;
			string text = RemoteID + ClientID;
			int i = 0;
			while (i < text.Length)
			{
				char c = text[i];
				// Zero and every non-digit character are skipped, so a text with no counted digits
				// sums to 0 and appends "0".
				switch (c)
				{
				case '9':
				case '8':
				case '7':
				case '6':
				case '5':
				case '4':
				case '3':
				case '2':
				case '1':
					// Convert.ToInt32(char) returns the UTF-16 code, not the digit value, so '1'
					// adds 49.
					intSum += Convert.ToInt32(c);
					break;
				}
				i++;
			}
			text = intSum.ToString();
			// A ClientID of nine digits or more can produce a ten-digit text above Int32.MaxValue,
			// and Convert.ToInt32 then throws OverflowException.
			return Convert.ToInt32(ClientID.ToString() + text.Substring(text.Length - 1));
		}

		/// <summary>
		/// Returns the part of the name before its first dot, e.g. "abc.def" gives "abc"; a name
		/// without a dot, an empty name or null comes back unchanged.
		/// </summary>
		private string GetServerNameHelper(string servername)
		{
			if (string.IsNullOrEmpty(servername))
			{
				return servername;
			}
			if (strServerName.IndexOf('.') > -1)
			{
				return strServerName.Substring(0, servername.IndexOf('.'));
			}
			return servername;
		}

		/// <summary>
		/// Points at ExternalServerName and ExternalDatabaseName but authenticates with the main
		/// user's credentials and LoginAuthenticationType, not the External* credentials.
		/// </summary>
		public string ExternalConnectionString
		{
			get
			{
				string text = string.Empty;
				if (!IsAzure)
				{
					text = "Data Source=" + ExternalServerName + ";Initial Catalog=" + ExternalDatabaseName;
					if (atAuth == AuthenticationType.SQLServer)
					{
						text = text + ";" + new SqlConnectionStringBuilder { UserID = strUserName, Password = strPassword }.ConnectionString;
					}
					else
					{
						text += ";integrated security=SSPI;persist security info=False;Trusted_Connection=Yes";
					}
					text = text + ";MultipleActiveResultSets=True;Asynchronous Processing=true;Connection Timeout= " + intExtrenalConnectionTimeOut.ToString();
				}
				else
				{
					// The Azure branch needs a dot in ExternalServerName; without one, IndexOf
					// returns -1 and Substring throws ArgumentOutOfRangeException.
					text = "Server=tcp:" + ExternalServerName + ",1433;Database=" + ExternalDatabaseName + ";" + new SqlConnectionStringBuilder { UserID = strUserName + "@" + ExternalServerName.Substring(0, ExternalServerName.IndexOf('.')), Password = strPassword }.ConnectionString + ";Trusted_Connection=False;Encrypt=True;MultipleActiveResultSets=True;Asynchronous Processing=true;Connection Timeout=30;";
				}
				return text;
			}
		}

		/// <summary>
		/// Same as ExternalConnectionString, except that the non-Azure timeout is fixed at 3
		/// seconds.
		/// </summary>
		public string ExternalConnectionStringQuick
		{
			get
			{
				string text = string.Empty;
				if (!IsAzure)
				{
					text = "Data Source=" + ExternalServerName + ";Initial Catalog=" + ExternalDatabaseName;
					if (atAuth == AuthenticationType.SQLServer)
					{
						text = text + ";" + new SqlConnectionStringBuilder { UserID = strUserName, Password = strPassword }.ConnectionString;
					}
					else
					{
						text += ";integrated security=SSPI;persist security info=False;Trusted_Connection=Yes";
					}
					text = text + ";MultipleActiveResultSets=True;Asynchronous Processing=true;Connection Timeout= " + 3.ToString();
				}
				else
				{
					text = "Server=tcp:" + ExternalServerName + ",1433;Database=" + ExternalDatabaseName + ";" + new SqlConnectionStringBuilder { UserID = strUserName + "@" + ExternalServerName.Substring(0, ExternalServerName.IndexOf('.')), Password = strPassword }.ConnectionString + ";Trusted_Connection=False;Encrypt=True;MultipleActiveResultSets=True;Asynchronous Processing=true;Connection Timeout=30;";
				}
				return text;
			}
		}

		/// <summary>
		/// Uses the External* user and password, chosen by IsExternalWindowsAutherntication instead
		/// of LoginAuthenticationType, with the non-Azure timeout fixed at 3 seconds.
		/// </summary>
		public string ExternalPrimaryConnectionStringQuick
		{
			get
			{
				string text = string.Empty;
				if (!IsAzure)
				{
					text = "Data Source=" + ExternalServerName + ";Initial Catalog=" + ExternalDatabaseName;
					if (!blIsExternalWindowsAutherntication)
					{
						// Here the credentials are concatenated as text rather than passed through
						// SqlConnectionStringBuilder, so a ';' inside the user or password would
						// split the key/value pair.
						text = text + ";User ID=" + strExternalUserName + ";Password=" + strExternalPassword;
					}
					else
					{
						text += ";integrated security=SSPI;persist security info=False;Trusted_Connection=Yes";
					}
					text = text + ";MultipleActiveResultSets=True;Asynchronous Processing=true;Connection Timeout= " + 3.ToString();
				}
				else
				{
					text = "Server=tcp:" + ExternalServerName + ",1433;Database=" + ExternalDatabaseName + ";User ID=" + strExternalUserName + "@" + ExternalServerName.Substring(0, ExternalServerName.IndexOf('.')) + ";Password=" + strExternalPassword + ";Trusted_Connection=False;Encrypt=True;MultipleActiveResultSets=True;Asynchronous Processing=true;Connection Timeout=30;";
				}
				return text;
			}
		}

		/// <summary>
		/// Same credential choice as the Quick variant, but the non-Azure timeout comes from
		/// ExternalConnectionTimeOut; FillDataGrid uses this string when it is asked for the
		/// external connection.
		/// </summary>
		public string ExternalPrimaryConnectionString
		{
			get
			{
				string text = string.Empty;
				if (!IsAzure)
				{
					text = "Data Source=" + ExternalServerName + ";Initial Catalog=" + ExternalDatabaseName;
					if (!blIsExternalWindowsAutherntication)
					{
						text = text + ";User ID=" + strExternalUserName + ";Password=" + strExternalPassword;
					}
					else
					{
						text += ";integrated security=SSPI;persist security info=False;Trusted_Connection=Yes";
					}
					text = text + ";MultipleActiveResultSets=True;Asynchronous Processing=true;Connection Timeout= " + intExtrenalConnectionTimeOut.ToString();
				}
				else
				{
					text = "Server=tcp:" + ExternalServerName + ",1433;Database=" + ExternalDatabaseName + ";User ID=" + strExternalUserName + "@" + ExternalServerName.Substring(0, ExternalServerName.IndexOf('.')) + ";Password=" + strExternalPassword + ";Trusted_Connection=False;Encrypt=True;MultipleActiveResultSets=True;Asynchronous Processing=true;Connection Timeout=30;";
				}
				return text;
			}
		}

		/// <summary>
		/// Identical to ExternalPrimaryConnectionString except that the catalog is
		/// ExternalSecondaryDatabaseName.
		/// </summary>
		public string ExternalSecondaryConnectionString
		{
			get
			{
				string text = string.Empty;
				if (!IsAzure)
				{
					text = "Data Source=" + ExternalServerName + ";Initial Catalog=" + ExternalSecondaryDatabaseName;
					if (!blIsExternalWindowsAutherntication)
					{
						text = text + ";User ID=" + strExternalUserName + ";Password=" + strExternalPassword;
					}
					else
					{
						text += ";integrated security=SSPI;persist security info=False;Trusted_Connection=Yes";
					}
					text = text + ";MultipleActiveResultSets=True;Asynchronous Processing=true;Connection Timeout= " + intExtrenalConnectionTimeOut.ToString();
				}
				else
				{
					text = "Server=tcp:" + ExternalServerName + ",1433;Database=" + ExternalSecondaryDatabaseName + ";User ID=" + strExternalUserName + "@" + ExternalServerName.Substring(0, ExternalServerName.IndexOf('.')) + ";Password=" + strExternalPassword + ";Trusted_Connection=False;Encrypt=True;MultipleActiveResultSets=True;Asynchronous Processing=true;Connection Timeout=30;";
				}
				return text;
			}
		}

		/// <summary>
		/// Method form of ExternalConnectionString with the same main-user credentials and the
		/// configurable external timeout.
		/// </summary>
		public string GetExternalConnectionString()
		{
			string text = string.Empty;
			if (!IsAzure)
			{
				text = "Data Source=" + ExternalServerName + ";Initial Catalog=" + ExternalDatabaseName;
				if (atAuth == AuthenticationType.SQLServer)
				{
					text = text + ";" + new SqlConnectionStringBuilder { UserID = strUserName, Password = strPassword }.ConnectionString;
				}
				else
				{
					text += ";integrated security=SSPI;persist security info=False;Trusted_Connection=Yes";
				}
				text = text + ";MultipleActiveResultSets=True;Asynchronous Processing=true;Connection Timeout= " + intExtrenalConnectionTimeOut.ToString();
			}
			else
			{
				text = "Server=tcp:" + ExternalServerName + ",1433;Database=" + ExternalDatabaseName + ";" + new SqlConnectionStringBuilder { UserID = strUserName + "@" + ExternalServerName.Substring(0, ExternalServerName.IndexOf('.')), Password = strPassword }.ConnectionString + ";Trusted_Connection=False;Encrypt=True;MultipleActiveResultSets=True;Asynchronous Processing=true;Connection Timeout=30;";
			}
			return text;
		}

		/// <summary>
		/// Always builds a Windows integrated-security string and ignores IsAzure; a timeout below
		/// 1 becomes 30 seconds. A call with three strings resolves to this overload with a timeout
		/// of 5.
		/// </summary>
		public string GetExternalConnectionString(string INExternalServerName, string INExternalServerDBName, string INUserName, int INConnectionTimeOut = 5)
		{
			string text = string.Empty;
			text = "Data Source=" + INExternalServerName + ";Initial Catalog=" + INExternalServerDBName;
			text += ";integrated security=SSPI;persist security info=False;Trusted_Connection=Yes";
			if (INConnectionTimeOut < 1)
			{
				text += ";MultipleActiveResultSets=True;Asynchronous Processing=true;Connection Timeout= 30";
			}
			else
			{
				text = text + ";MultipleActiveResultSets=True;Asynchronous Processing=true;Connection Timeout= " + INConnectionTimeOut.ToString();
			}
			return text;
		}

		/// <summary>
		/// A call with four strings resolves to this overload; outside Azure a timeout below 1
		/// becomes 30, and the Azure branch needs a dot in the server name for the "@" suffix.
		/// </summary>
		public string GetExternalConnectionString(string INExternalServerName, string INExternalServerDBName, string INUserName, string INUserPassword, int INConnectionTimeOut = 5)
		{
			string text = string.Empty;
			if (!IsAzure)
			{
				text = "Data Source=" + INExternalServerName + ";Initial Catalog=" + INExternalServerDBName;
				text = text + ";User ID=" + INUserName + ";Password=" + INUserPassword;
				if (INConnectionTimeOut < 1)
				{
					text += ";MultipleActiveResultSets=True;Asynchronous Processing=true;Connection Timeout = 30";
				}
				else
				{
					text = text + ";MultipleActiveResultSets=True;Asynchronous Processing=true;Connection Timeout= " + INConnectionTimeOut.ToString();
				}
			}
			else
			{
				text = "Server=tcp:" + INExternalServerName + ",1433;Database=" + INExternalServerDBName + ";User ID=" + INUserName + "@" + INExternalServerName.Substring(0, INExternalServerName.IndexOf('.')) + ";Password=" + INUserPassword + ";Trusted_Connection=False;Encrypt=True;MultipleActiveResultSets=True;Asynchronous Processing=true;Connection Timeout=30;";
			}
			return text;
		}

		public bool MultiLanguage
		{
			get
			{
				return blMultiLngSupport;
			}
			set
			{
				blMultiLngSupport = value;
			}
		}

		/// <summary>
		/// Upper-cased on both write and read, so "en-ca" is stored and returned as "EN-CA".
		/// </summary>
		public string Language
		{
			get
			{
				return strLanguage.ToUpper();
			}
			set
			{
				strLanguage = value;
				strLanguage = strLanguage.ToUpper();
			}
		}

		public int LanguageID
		{
			get
			{
				return intLanguageID;
			}
			set
			{
				intLanguageID = value;
			}
		}

		public string Role
		{
			get
			{
				return strRole;
			}
			set
			{
				strRole = value;
			}
		}

		public int RoleID
		{
			get
			{
				return intRoleID;
			}
			set
			{
				intRoleID = value;
			}
		}

		public int CommunicationMethod
		{
			get
			{
				return intCommunicationMethod;
			}
			set
			{
				intCommunicationMethod = value;
			}
		}

		public int UserID
		{
			get
			{
				return intUserID;
			}
			set
			{
				intUserID = value;
			}
		}

		/// <summary>
		/// Setting the case clears the cached customer and client names so that their getters query
		/// again for the new case.
		/// </summary>
		public int CaseID
		{
			get
			{
				return intCaseID;
			}
			set
			{
				intCaseID = value;
				strCustomerName = "";
				strClientName = "";
			}
		}

		public bool CaseClosed
		{
			get
			{
				return blCaseClosed;
			}
			set
			{
				blCaseClosed = value;
			}
		}

		/// <summary>
		/// Setting the service clears the cached service name so that ServiceName looks it up
		/// again.
		/// </summary>
		public int ServiceID
		{
			get
			{
				return intServiceID;
			}
			set
			{
				intServiceID = value;
				strServiceName = "";
			}
		}

		public string CaseTag
		{
			get
			{
				return strCaseTag;
			}
			set
			{
				strCaseTag = value;
			}
		}

		public string ServiceTag
		{
			get
			{
				return strServiceTag;
			}
			set
			{
				strServiceTag = value;
			}
		}

		/// <summary>
		/// Loaded lazily: an empty cache with valid service and case IDs triggers a query by
		/// DisplayID and LanguageID, and any query error leaves an empty name.
		/// </summary>
		public string ServiceName
		{
			get
			{
				if (strServiceName == string.Empty)
				{
					if (intServiceID > -1 && intCaseID > -1)
					{
						try
						{
							// A lookup that finds no row stores null, which does not compare equal
							// to string.Empty, so no new query runs until ServiceID is set again.
							strServiceName = GetCALLEDORSingleValueFromDB("select top 1 [Description] from CALLEDOR_Setup_Service where DisplayID = " + intServiceID + " and LanguageID2 = " + intLanguageID);
						}
						catch
						{
							strServiceName = "";
						}
					}
					else
					{
						strServiceName = "";
					}
				}
				return strServiceName;
			}
			set
			{
				strServiceName = value;
				// The reverse lookup runs only while no service is selected; it writes
				// intServiceID directly, so the name just stored is not cleared the way the
				// ServiceID setter would clear it.
				if (ServiceID < 0)
				{
					// Apostrophes are doubled so that the description stays one SQL string
					// literal; a description with no matching row leaves the ID at -1.
					intServiceID = GetScalarWithDef("SELECT [DisplayID] FROM [CALLEDOR_Setup_Service] WHERE Description = '" + (strServiceName ?? string.Empty).Replace("'", "''") + "' AND LanguageID2 = " + LanguageID, -1);
				}
			}
		}

		public string ServicesAllowed
		{
			get
			{
				return strServicesAllowed;
			}
			set
			{
				strServicesAllowed = value;
			}
		}

		/// <summary>
		/// Loaded lazily through the case's CustomerID, and cleared by the CaseID setter; with no
		/// valid case it returns empty.
		/// </summary>
		public string CustomerName
		{
			get
			{
				if (strCustomerName == string.Empty)
				{
					if (intCaseID > -1)
					{
						try
						{
							strCustomerName = GetCALLEDORSingleValueFromDB("select CompanyName from CALLEDOR_GEntity_Company_MSTR where RowID = (select CustomerID from CALLEDOR_Case_MSTR where CaseID = " + CaseID + ")");
						}
						catch
						{
							strCustomerName = "";
						}
					}
					else
					{
						strCustomerName = "";
					}
				}
				return strCustomerName;
			}
			set
			{
				strCustomerName = value;
			}
		}

		/// <summary>
		/// Same lazy pattern as CustomerName, following the case's ClientID to the individual's
		/// DisplayName.
		/// </summary>
		public string ClientName
		{
			get
			{
				if (strClientName == string.Empty)
				{
					if (intCaseID > -1)
					{
						try
						{
							strClientName = GetCALLEDORSingleValueFromDB("select DisplayName from CALLEDOR_GEntity_Individual_MSTR where RowID = (select ClientID from CALLEDOR_Case_MSTR where CaseID = " + CaseID + ")");
						}
						catch
						{
							strClientName = "";
						}
					}
					else
					{
						strClientName = "";
					}
				}
				return strClientName;
			}
			set
			{
				strClientName = value;
			}
		}

		public bool Contractor
		{
			get
			{
				return blContractor;
			}
			set
			{
				blContractor = value;
			}
		}

		/// <summary>
		/// Shares intAccountNo with AccountNo, so setting either property changes both.
		/// </summary>
		public int CMAccountNo
		{
			get
			{
				return intAccountNo;
			}
			set
			{
				intAccountNo = value;
			}
		}

		public bool SingleUser
		{
			get
			{
				return singleUser;
			}
			set
			{
				singleUser = value;
			}
		}

		public CALLEDORLicence Licence
		{
			get
			{
				return calledorLicence;
			}
			set
			{
				calledorLicence = value;
			}
		}

		public List<string> RegModules { get; set; }

		/// <summary>
		/// These four permission tables are filled together by LoadPermissionsTables and read by
		/// CheckPermissions.
		/// </summary>
		private DataTable tblPreferences { get; set; }

		private DataTable tblResources { get; set; }

		private DataTable tblRolePermissions { get; set; }

		private DataTable tblUserPermissions { get; set; }

		/// <summary>
		/// Only sets the default table prefix; every other setting keeps its field initializer
		/// until callers assign it.
		/// </summary>
		public ControlEnvironment()
		{
			DatabaseTablePrefix = "CALLEDOR_";
		}

		/// <summary>
		/// Opens and closes one connection from the current settings and reports success; every
		/// error becomes false, and ShowError does not change that.
		/// </summary>
		public bool TestConnection(bool ShowError)
		{
			try
			{
				using (SqlConnection sqlConnection = GetSQLConnection())
				{
					sqlConnection.Open();
					sqlConnection.Close();
				}
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Runs the same check on a background STA thread and passes the invoker and the callback
		/// to it in a list; the callback must accept one bool argument.
		/// </summary>
		public void TestConnectionAsync(Form invoker, Delegate result)
		{
			ParameterizedThreadStart start = TryLoginAsync;
			Thread thread = new Thread(start);
			thread.TrySetApartmentState(ApartmentState.STA);
			thread.IsBackground = true;
			List<object> list = new List<object>();
			list.Add(invoker);
			list.Add(result);
			thread.Start(list);
		}

		/// <summary>
		/// List index 0 is the Form and index 1 is the callback; both outcomes are marshalled back
		/// through Form.Invoke, so the callback always runs on the form's UI thread.
		/// </summary>
		private void TryLoginAsync(object pars)
		{
			List<object> list = pars as List<object>;
			try
			{
				using (SqlConnection sqlConnection = GetSQLConnection())
				{
					sqlConnection.Open();
					sqlConnection.Close();
				}
				(list[0] as Form).Invoke(list[1] as Delegate, true);
			}
			catch
			{
				(list[0] as Form).Invoke(list[1] as Delegate, false);
			}
		}

		/// <summary>
		/// Mode 1 returns the stored scMain, which is null if no earlier call has created one;
		/// every other mode creates a new connection and stores it as scMain.
		/// </summary>
		public SqlConnection GetSQLConnection()
		{
			switch (intCommunicationMethod)
			{
			case 0:
				scMain = new SqlConnection(ConnectionString);
				break;
			case 1:
				return scMain;
			default:
				scMain = new SqlConnection(ConnectionString);
				break;
			}
			return scMain;
		}

		/// <summary>
		/// Binds to scMain as it is at this moment, so ExecuteSQL, GetScalar and CALLEDORDueDate
		/// depend on calling GetSQLConnection just before this; the other helpers replace
		/// Connection afterwards.
		/// </summary>
		public SqlCommand GetSQLCommand()
		{
			return new SqlCommand
			{
				CommandTimeout = intExecutionTimeOut,
				Connection = scMain
			};
		}

		/// <summary>
		/// Copies each public property of the source to every target property with the same name. A
		/// failure, such as a read-only, indexed or type-mismatched property, is swallowed and that
		/// source property is skipped.
		/// </summary>
		public static void CloneProperties(object from, object to)
		{
			List<PropertyInfo> fromProperties = new List<PropertyInfo>(from.GetType().GetProperties());
			List<PropertyInfo> toProperties = new List<PropertyInfo>(to.GetType().GetProperties());
			foreach (PropertyInfo fromProperty in fromProperties)
			{
				try
				{
					foreach (PropertyInfo toProperty in toProperties)
					{
						if (fromProperty.Name == toProperty.Name)
						{
							toProperty.SetValue(to, fromProperty.GetValue(from, null), null);
						}
					}
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Fills a checked combo with the active DualID component rows of one type and language,
		/// ordered by DisplayID; Type and LanguageID2 are passed as SQL parameters.
		/// </summary>
		public void LoadDataInChekedComboBox(CheckedComboBoxEdit cb, int Type, int LanguageID2, int ReturnStringType)
		{
			SqlConnection sqlConnection = null;
			try
			{
				sqlConnection = GetSQLConnection();
				sqlConnection.Open();
				SqlCommand sqlCommand = sqlConnection.CreateCommand();
				sqlCommand.CommandText = "select * from CALLEDOR_Setup_DualID_Component where Type = @Type AND LanguageID2=@LanguageID2 AND isActive=1 ORDER BY DisplayID";
				SqlParameter sqlParameter = new SqlParameter("@Type", Type);
				sqlCommand.Parameters.Add(sqlParameter);
				sqlParameter = new SqlParameter("@LanguageID2", LanguageID2);
				sqlCommand.Parameters.Add(sqlParameter);
				SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
				// Clears before reading, so a failed query leaves the editor empty rather than
				// holding old and new items together.
				cb.Properties.Items.Clear();
				while (sqlDataReader.Read())
				{
					// A NULL description or extended description becomes empty, while RowID and
					// DisplayID are cast to int and must be non-NULL int columns.
					string strDescription = ((sqlDataReader["Description"] != DBNull.Value) ? ((string)sqlDataReader["Description"]) : "");
					string strDescriptionExt = ((sqlDataReader["ExtDescription"] != DBNull.Value) ? ((string)sqlDataReader["ExtDescription"]) : "");
					cb.Properties.Items.Add(new ComboInfo(strDescription, strDescriptionExt, (int)sqlDataReader["RowID"], (int)sqlDataReader["DisplayID"], ReturnStringType));
				}
				sqlDataReader.Close();
				sqlConnection.Close();
			}
			catch (Exception ex)
			{
				// Unlike the sibling loaders, this one closes the connection before wrapping the
				// error as CE00001.
				sqlConnection?.Close();
				BLException = new ApplicationException("(CE00001)" + ex.Message);
				BLException.Source = "ControlEnvironment";
				throw BLException;
			}
		}

		/// <summary>
		/// Same query and filling as LoadDataInChekedComboBox, but the connection is not closed
		/// when an error is wrapped.
		/// </summary>
		public void GLOBALLoadDataInChekedComboBox(CheckedComboBoxEdit cb, int Type, int LanguageID2, int ReturnStringType)
		{
			try
			{
				SqlConnection sqlConnection = GetSQLConnection();
				sqlConnection.Open();
				SqlCommand sqlCommand = sqlConnection.CreateCommand();
				sqlCommand.CommandText = "select * from CALLEDOR_Setup_DualID_Component where Type = @Type AND LanguageID2=@LanguageID2 AND isActive=1  ORDER BY DisplayID";
				SqlParameter sqlParameter = new SqlParameter("@Type", Type);
				sqlCommand.Parameters.Add(sqlParameter);
				sqlParameter = new SqlParameter("@LanguageID2", LanguageID2);
				sqlCommand.Parameters.Add(sqlParameter);
				SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
				cb.Properties.Items.Clear();
				while (sqlDataReader.Read())
				{
					string strDescription = ((sqlDataReader["Description"] != DBNull.Value) ? ((string)sqlDataReader["Description"]) : "");
					string strDescriptionExt = ((sqlDataReader["ExtDescription"] != DBNull.Value) ? ((string)sqlDataReader["ExtDescription"]) : "");
					cb.Properties.Items.Add(new ComboInfo(strDescription, strDescriptionExt, (int)sqlDataReader["RowID"], (int)sqlDataReader["DisplayID"], ReturnStringType));
				}
				sqlDataReader.Close();
				sqlConnection.Close();
			}
			catch (Exception ex)
			{
				BLException = new ApplicationException("(CE00001)" + ex.Message);
				BLException.Source = "ControlEnvironment";
				throw BLException;
			}
		}

		/// <summary>
		/// Plain ComboBoxEdit version of the DualID loader; each item is a ComboInfo that
		/// SelectComboByDisplayID and GetComboDisplayID later cast back.
		/// </summary>
		public void LoadDataInCombo(ComboBoxEdit cb, int Type, int LanguageID2, int ReturnStringType)
		{
			try
			{
				SqlConnection sqlConnection = GetSQLConnection();
				sqlConnection.Open();
				SqlCommand sqlCommand = sqlConnection.CreateCommand();
				sqlCommand.CommandText = "select * from CALLEDOR_Setup_DualID_Component where Type = @Type AND LanguageID2= @LanguageID2 AND isActive=1 ORDER BY DisplayID";
				SqlParameter sqlParameter = new SqlParameter("@Type", Type);
				sqlCommand.Parameters.Add(sqlParameter);
				sqlParameter = new SqlParameter("@LanguageID2", LanguageID2);
				sqlCommand.Parameters.Add(sqlParameter);
				SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
				cb.Properties.Items.Clear();
				while (sqlDataReader.Read())
				{
					string strDescription = ((sqlDataReader["Description"] != DBNull.Value) ? ((string)sqlDataReader["Description"]) : "");
					string strDescriptionExt = ((sqlDataReader["ExtDescription"] != DBNull.Value) ? ((string)sqlDataReader["ExtDescription"]) : "");
					cb.Properties.Items.Add(new ComboInfo(strDescription, strDescriptionExt, (int)sqlDataReader["RowID"], (int)sqlDataReader["DisplayID"], ReturnStringType));
				}
				sqlDataReader.Close();
				sqlConnection.Close();
			}
			catch (Exception ex)
			{
				BLException = new ApplicationException("(CE00001)" + ex.Message);
				BLException.Source = "ControlEnvironment";
				throw BLException;
			}
		}

		/// <summary>
		/// Same behaviour as LoadDataInCombo for the DualID table.
		/// </summary>
		public void GLOBALLoadDataInCombo(ComboBoxEdit cb, int Type, int LanguageID2, int ReturnStringType)
		{
			try
			{
				SqlConnection sqlConnection = GetSQLConnection();
				sqlConnection.Open();
				SqlCommand sqlCommand = sqlConnection.CreateCommand();
				sqlCommand.CommandText = "select * from CALLEDOR_Setup_DualID_Component where Type = @Type AND LanguageID2=@LanguageID2 AND isActive=1 ORDER BY DisplayID";
				SqlParameter sqlParameter = new SqlParameter("@Type", Type);
				sqlCommand.Parameters.Add(sqlParameter);
				sqlParameter = new SqlParameter("@LanguageID2", LanguageID2);
				sqlCommand.Parameters.Add(sqlParameter);
				SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
				cb.Properties.Items.Clear();
				while (sqlDataReader.Read())
				{
					string strDescription = ((sqlDataReader["Description"] != DBNull.Value) ? ((string)sqlDataReader["Description"]) : "");
					string strDescriptionExt = ((sqlDataReader["ExtDescription"] != DBNull.Value) ? ((string)sqlDataReader["ExtDescription"]) : "");
					cb.Properties.Items.Add(new ComboInfo(strDescription, strDescriptionExt, (int)sqlDataReader["RowID"], (int)sqlDataReader["DisplayID"], ReturnStringType));
				}
				sqlDataReader.Close();
				sqlConnection.Close();
			}
			catch (Exception ex)
			{
				BLException = new ApplicationException("(CE00001)" + ex.Message);
				BLException.Source = "ControlEnvironment";
				throw BLException;
			}
		}

		/// <summary>
		/// Loads the header level of the TripleID setup, using HDRDisplayID as each item's
		/// DisplayID; the integer arguments are written straight into the SQL text.
		/// </summary>
		public void LoadDataInComboTriple(ComboBoxEdit cb, int Type, int LanguageID2, int ReturnStringType)
		{
			LoadDataInCombo(cb, "select RowID, HDRDisplayID, Description, ExtDescription from CALLEDOR_Setup_TripleID_HDR where Type = " + Type + " and IsActive = 1 and LanguageID2=" + LanguageID2, "Description", "ExtDescription", "RowID", "HDRDisplayID", LanguageID2, ReturnStringType);
		}

		public void GLOBALLoadDataInComboTriple(ComboBoxEdit cb, int Type, int LanguageID2, int ReturnStringType)
		{
			LoadDataInCombo(cb, "select RowID, HDRDisplayID, Description, ExtDescription from CALLEDOR_Setup_TripleID_HDR where Type = " + Type + " and IsActive = 1 and LanguageID2=" + LanguageID2, "Description", "ExtDescription", "RowID", "HDRDisplayID", LanguageID2, ReturnStringType);
		}

		/// <summary>
		/// Loads the detail rows that belong to one header, using the detail DisplayID; the
		/// overload is chosen by the extra HDRDisplayID argument.
		/// </summary>
		public void LoadDataInComboTriple(ComboBoxEdit cb, int Type, int HDRDisplayID, int LanguageID2, int ReturnStringType)
		{
			LoadDataInCombo(cb, "select RowID, DisplayID, Description, ExtDescription from CALLEDOR_Setup_TripleID_Details where Type = " + Type + " and IsActive = 1 and HDRDisplayID=" + HDRDisplayID + " and LanguageID2=" + LanguageID2, "Description", "ExtDescription", "RowID", "DisplayID", LanguageID2, ReturnStringType);
		}

		public void GLOBALLoadDataInComboTriple(ComboBoxEdit cb, int Type, int HDRDisplayID, int LanguageID2, int ReturnStringType)
		{
			LoadDataInCombo(cb, "select RowID, DisplayID, Description, ExtDescription from CALLEDOR_Setup_TripleID_Details where Type = " + Type + " and IsActive = 1 and HDRDisplayID=" + HDRDisplayID + " and LanguageID2=" + LanguageID2, "Description", "ExtDescription", "RowID", "DisplayID", LanguageID2, ReturnStringType);
		}

		public void LoadDataInCombo(ComboBoxEdit cb, string SQL, string Description, string ExtDescription, string RowID, string DisplayID, int LanguageID2, int ReturnStringType)
		{
			try
			{
				SqlConnection sqlConnection = GetSQLConnection();
				sqlConnection.Open();
				SqlCommand sqlCommand = sqlConnection.CreateCommand();
				sqlCommand.CommandText = SQL;
				SqlParameter sqlParameter = new SqlParameter("@LanguageID2", LanguageID2);
				sqlCommand.Parameters.Add(sqlParameter);
				SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
				cb.Properties.Items.Clear();
				while (sqlDataReader.Read())
				{
					string strDescription = ((sqlDataReader[Description] != DBNull.Value) ? ((string)sqlDataReader[Description]) : "");
					string strDescriptionExt = ((sqlDataReader[ExtDescription] != DBNull.Value) ? ((string)sqlDataReader[ExtDescription]) : "");
					cb.Properties.Items.Add(new ComboInfo(strDescription, strDescriptionExt, (int)sqlDataReader[RowID], (int)sqlDataReader[DisplayID], ReturnStringType));
				}
				sqlDataReader.Close();
				sqlConnection.Close();
			}
			catch (Exception ex)
			{
				BLException = new ApplicationException("(CE00002)" + ex.Message);
				BLException.Source = "ControlEnvironment";
				throw BLException;
			}
		}

		/// <summary>
		/// Selects the first item whose DisplayID matches and otherwise clears the selection to -1;
		/// every item must be a ComboInfo or the cast throws.
		/// </summary>
		public void SelectComboByDisplayID(ComboBoxEdit cb, int DisplayID)
		{
			for (int i = 0; i < cb.Properties.Items.Count; i++)
			{
				if (((ComboInfo)cb.Properties.Items[i]).DisplayID == DisplayID)
				{
					cb.SelectedIndex = i;
					return;
				}
			}
			cb.SelectedIndex = -1;
		}

		/// <summary>
		/// Matches the Description with ordinal equality, so case and spacing must match exactly;
		/// with no match the selection becomes -1.
		/// </summary>
		public void SelectComboByDescription(ComboBoxEdit cb, string Description)
		{
			for (int i = 0; i < cb.Properties.Items.Count; i++)
			{
				if (((ComboInfo)cb.Properties.Items[i]).Description == Description)
				{
					cb.SelectedIndex = i;
					return;
				}
			}
			cb.SelectedIndex = -1;
		}

		/// <summary>
		/// Returns -1 when nothing is selected, the same value the Select helpers set when no item
		/// matches.
		/// </summary>
		public int GetComboDisplayID(ComboBoxEdit cb)
		{
			if (cb.SelectedIndex >= 0)
			{
				return ((ComboInfo)cb.Properties.Items[cb.SelectedIndex]).DisplayID;
			}
			return -1;
		}

		/// <summary>
		/// IDENT_CURRENT gives the last identity value generated for the table in any session. For
		/// an unknown table it yields NULL, the int cast then fails, and the error is wrapped as
		/// CE00401.
		/// </summary>
		public int GetTableIdent(string TableName)
		{
			SqlConnection sqlConnection = null;
			try
			{
				sqlConnection = GetSQLConnection();
				sqlConnection.Open();
				SqlCommand sqlCommand = GetSQLCommand();
				sqlCommand.Connection = sqlConnection;
				sqlCommand.CommandText = "select convert(int, IDENT_CURRENT(@TableName)) as ident";
				sqlCommand.Parameters.AddWithValue("@TableName", (object)TableName ?? DBNull.Value);
				return (int)sqlCommand.ExecuteScalar();
			}
			catch (Exception ex)
			{
				BLException = new ApplicationException("(CE00401)" + ex.Message);
				BLException.Source = "ControlEnvironment";
				throw BLException;
			}
			finally
			{
				// The finally block closes the connection on both the return path and the throw
				// path.
				sqlConnection?.Close();
			}
		}

		/// <summary>
		/// Walks visible row indexes from 0 up to RowCount, treating each index as a row handle,
		/// and compares with Equals on the boxed value, so an int 5 does not match a column holding
		/// a long 5.
		/// </summary>
		public static int GetRowHandleByColumnValue(GridView view, string ColumnFieldName, object value)
		{
			int invalidRowHandle = GridControl.InvalidRowHandle;
			for (int i = 0; i < view.RowCount; i++)
			{
				if (view.GetDataRow(i)[ColumnFieldName].Equals(value))
				{
					return i;
				}
			}
			return invalidRowHandle;
		}

		/// <summary>
		/// Moves focus only when a matching row exists; with no match the current focus is left
		/// alone.
		/// </summary>
		public static void SelectRowHandleByColumnValue(GridView view, string ColumnFieldName, object value)
		{
			int rowHandle = GetRowHandleByColumnValue(view, ColumnFieldName, value);
			if (rowHandle != GridControl.InvalidRowHandle)
			{
				view.FocusedRowHandle = rowHandle;
			}
		}

		/// <summary>
		/// Does nothing unless showWait is true and a control is given. Otherwise it shows the
		/// panel and hooks move/resize handlers on the UI thread before starting the background
		/// fill.
		/// </summary>
		public void fillAdapterAsync(SqlDataAdapter adapter, DataSet dset, bool showWait, Control control, DelegateContinue target)
		{
			if (showWait && control != null)
			{
				ParameterizedThreadStart start = FillDataSetAsync;
				Thread thread = new Thread(start)
				{
					IsBackground = true
				};
				ShowLoadingPanel(control);
				RegisterHandlers(control);
				List<object> list = new List<object>();
				list.Add(adapter);
				list.Add(dset);
				list.Add(target);
				list.Add(control);
				thread.Start(list);
			}
		}

		/// <summary>
		/// List order is adapter, DataSet, callback, control. The callback runs on the UI thread
		/// before the panel is hidden, and a failure hides the panel and shows the message from
		/// this thread.
		/// </summary>
		private void FillDataSetAsync(object list)
		{
			if (list == null)
			{
				return;
			}
			try
			{
				List<object> list2 = (List<object>)list;
				SqlDataAdapter adapter = (SqlDataAdapter)list2[0];
				Control control = (Control)list2[3];
				DelegateContinue delegateContinue = (DelegateContinue)list2[2];
				DataSet dataSet = (DataSet)list2[1];
				adapter.Fill(dataSet);
				control.Invoke(delegateContinue, dataSet);
				HideLoadingPanel(control);
			}
			catch (Exception ex)
			{
				HideLoadingPanel((Control)((List<object>)list)[3]);
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// The panel is stored in control.Tag and replaced when missing or disposed; a Tag of
		/// another type makes the cast throw, and the catch replaces it with a new panel.
		/// </summary>
		private void ShowLoadingPanel(Control control)
		{
			if (control.InvokeRequired)
			{
				delegateShowLoadingPanel method = ShowLoadingPanel;
				control.Invoke(method, control);
			}
			else
			{
				if (control.Tag == null)
				{
					control.Tag = new LoadingPanel(control, null);
					((LoadingPanel)control.Tag).Relocate();
					return;
				}
				try
				{
					if (((LoadingPanel)control.Tag).IsDisposed)
					{
						control.Tag = new LoadingPanel(control, null);
						((LoadingPanel)control.Tag).Relocate();
					}
				}
				catch
				{
					control.Tag = new LoadingPanel(control, null);
					((LoadingPanel)control.Tag).Relocate();
				}
			}
		}

		/// <summary>
		/// Removing the handlers before adding them keeps one subscription each, however many fills
		/// run against the same control.
		/// </summary>
		private void RegisterHandlers(Control control)
		{
			if (control.InvokeRequired)
			{
				delegateRegisterHandlers method = RegisterHandlers;
				control.Invoke(method, control);
				return;
			}
			control.SizeChanged -= control_SizeChanged;
			control.LocationChanged -= control_LocationChanged;
			control.SizeChanged += control_SizeChanged;
			control.LocationChanged += control_LocationChanged;
		}

		/// <summary>
		/// Keeps the panel over the control when the control moves; any error is swallowed, so a
		/// layout event never throws.
		/// </summary>
		private void control_LocationChanged(object sender, EventArgs e)
		{
			try
			{
				if (sender == null)
				{
					return;
				}
				Control control = (Control)sender;
				if (control == null)
				{
					return;
				}
				if (control.Tag is LoadingPanel fLoadingPanel)
				{
					RelocateLoadingPanel(control, fLoadingPanel);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Same relocation on resize, sharing the same Tag check.
		/// </summary>
		private void control_SizeChanged(object sender, EventArgs e)
		{
			try
			{
				if (sender == null)
				{
					return;
				}
				Control control = (Control)sender;
				if (control == null)
				{
					return;
				}
				if (control.Tag is LoadingPanel fLoadingPanel)
				{
					RelocateLoadingPanel(control, fLoadingPanel);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Marshals itself to the UI thread when needed, and skips a panel that is already
		/// disposed.
		/// </summary>
		private void RelocateLoadingPanel(Control control, LoadingPanel fLoadingPanel)
		{
			if (control.InvokeRequired)
			{
				delegateRelocateLoadingPanel method = RelocateLoadingPanel;
				control.Invoke(method, control, fLoadingPanel);
			}
			else if (fLoadingPanel != null && !fLoadingPanel.IsDisposed)
			{
				fLoadingPanel.Relocate();
			}
		}

		/// <summary>
		/// Disposes the panel but leaves it in Tag; ShowLoadingPanel later sees IsDisposed and
		/// creates a new one.
		/// </summary>
		private void HideLoadingPanel(Control control)
		{
			if (control.InvokeRequired)
			{
				delegateHideLoadingPanel method = HideLoadingPanel;
				control.Invoke(method, control);
			}
			else if (control.Tag != null)
			{
				((LoadingPanel)control.Tag).Dispose();
			}
		}

		/// <summary>
		/// Loads the whole setup-system table once and then answers from the cache, reloading when
		/// the cache is empty or refresh is true. The non-short-circuit '|' evaluates both
		/// operands, with the same result.
		/// </summary>
		public string GetCALLEDORSystemParameter(string ParameterName, bool refresh = false)
		{
			if ((dsSystemSetup == null || dsSystemSetup.Tables.Count == 0) | refresh)
			{
				SqlConnection sqlConnection = null;
				SqlCommand sqlCommand = null;
				try
				{
					sqlConnection = GetSQLConnection();
					sqlConnection.Open();
					sqlCommand = GetSQLCommand();
					sqlCommand.Connection = sqlConnection;
					sqlCommand.CommandText = "select Name, Value from CALLEDOR_Setup_System ";
					dsSystemSetup = new DataSet();
					new SqlDataAdapter(sqlCommand).Fill(dsSystemSetup);
					if (sqlCommand != null)
					{
						sqlCommand.Dispose();
					}
					sqlConnection?.Dispose();
				}
				catch (Exception ex)
				{
					if (sqlCommand != null)
					{
						sqlCommand.Dispose();
					}
					sqlConnection?.Dispose();
					BLException = new ApplicationException("(CE14401)" + ex.Message);
					BLException.Source = "ControlEnvironment";
					throw BLException;
				}
			}
			// The name is placed inside a DataTable filter literal, so a name containing an
			// apostrophe breaks the filter expression; the first matching row wins.
			DataRow[] array = dsSystemSetup.Tables[0].Select("Name='" + ParameterName + "'");
			if (array.Length != 0)
			{
				// A NULL value comes back as an empty string through ToString, while a missing
				// name returns null.
				return array[0]["Value"].ToString();
			}
			return null;
		}

		/// <summary>
		/// Reads through the same cache without a refresh.
		/// </summary>
		public string GetGLOBALSystemParameter(string ParameterName)
		{
			return GetCALLEDORSystemParameter(ParameterName);
		}

		/// <summary>
		/// The default applies only when the name is missing; a stored empty or NULL value is
		/// returned as an empty string.
		/// </summary>
		public string GetSetupSystemValue(string Key, string DefaultValue, bool refresh = false)
		{
			string strConfigValue = GetCALLEDORSystemParameter(Key, refresh);
			if (strConfigValue == null)
			{
				return DefaultValue;
			}
			return strConfigValue;
		}

		/// <summary>
		/// Bypasses the cache and queries the table directly. The default is returned for a missing
		/// row, an empty value, or any scalar failure such as a NULL or non-string value failing
		/// the cast; connection errors are wrapped as CE00781.
		/// </summary>
		public string GetGLOBALSetupSystemValue(string Key, string DefaultValue)
		{
			SqlConnection sqlConnection = null;
			SqlCommand sqlCommand = null;
			try
			{
				sqlConnection = GetSQLConnection();
				sqlConnection.Open();
				sqlCommand = GetSQLCommand();
				sqlCommand.Connection = sqlConnection;
				sqlCommand.CommandText = "select Value FROM CALLEDOR_Setup_System WHERE Name=@Name";
				sqlCommand.Parameters.AddWithValue("@Name", (object)Key ?? DBNull.Value);
				string text;
				try
				{
					text = (string)sqlCommand.ExecuteScalar();
					if (text == null || text == "")
					{
						text = DefaultValue;
					}
				}
				catch
				{
					text = DefaultValue;
				}
				if (sqlCommand != null)
				{
					sqlCommand.Dispose();
				}
				sqlConnection?.Dispose();
				return text;
			}
			catch (Exception ex)
			{
				if (sqlCommand != null)
				{
					sqlCommand.Dispose();
				}
				sqlConnection?.Dispose();
				BLException = new ApplicationException("(CE00781)" + ex.Message);
				BLException.Source = "ControlEnvironment";
				throw BLException;
			}
		}

		/// <summary>
		/// Forces the next GetCALLEDORSystemParameter call to reload from the database.
		/// </summary>
		public void ClearSetupSystemCache()
		{
			dsSystemSetup = null;
		}

		/// <summary>
		/// Runs a scalar query and casts the result to string. No row gives null, while a NULL or
		/// non-string value throws and is wrapped as CE10501.
		/// </summary>
		public string GetCALLEDORSingleValueFromDB(string SQLQury)
		{
			SqlConnection sqlConnection = null;
			SqlCommand sqlCommand = null;
			try
			{
				sqlConnection = GetSQLConnection();
				sqlConnection.Open();
				sqlCommand = GetSQLCommand();
				sqlCommand.Connection = sqlConnection;
				sqlCommand.CommandText = SQLQury;
				string result = (string)sqlCommand.ExecuteScalar();
				if (sqlCommand != null)
				{
					sqlCommand.Dispose();
				}
				sqlConnection?.Dispose();
				return result;
			}
			catch (Exception ex)
			{
				if (sqlCommand != null)
				{
					sqlCommand.Dispose();
				}
				sqlConnection?.Dispose();
				BLException = new ApplicationException("(CE10501)" + ex.Message);
				BLException.Source = "ControlEnvironment";
				throw BLException;
			}
		}

		/// <summary>
		/// The result must be a boxed int, as COUNT(*) returns; a bigint result fails the cast and
		/// is wrapped as CE10501.
		/// </summary>
		public int GetCALLEDORCountFromDB(string SQLQury)
		{
			SqlConnection sqlConnection = null;
			SqlCommand sqlCommand = null;
			try
			{
				sqlConnection = GetSQLConnection();
				sqlConnection.Open();
				sqlCommand = GetSQLCommand();
				sqlCommand.Connection = sqlConnection;
				sqlCommand.CommandText = SQLQury;
				int result = (int)sqlCommand.ExecuteScalar();
				if (sqlCommand != null)
				{
					sqlCommand.Dispose();
				}
				sqlConnection?.Dispose();
				return result;
			}
			catch (Exception ex)
			{
				if (sqlCommand != null)
				{
					sqlCommand.Dispose();
				}
				sqlConnection?.Dispose();
				BLException = new ApplicationException("(CE10501)" + ex.Message);
				BLException.Source = "ControlEnvironment";
				throw BLException;
			}
		}

		/// <summary>
		/// Runs against the given connection string instead of the session's own, while still
		/// taking the command timeout from ExecutionTimeOut.
		/// </summary>
		public int GetCALLEDORCountFromDB(string SQLQury, string ConnectionString)
		{
			SqlConnection sqlConnection = null;
			SqlCommand sqlCommand = null;
			try
			{
				sqlConnection = GetSQLConnection();
				sqlConnection = new SqlConnection(ConnectionString);
				sqlConnection.Open();
				sqlCommand = GetSQLCommand();
				sqlCommand.Connection = sqlConnection;
				sqlCommand.CommandText = SQLQury;
				int result = (int)sqlCommand.ExecuteScalar();
				if (sqlCommand != null)
				{
					sqlCommand.Dispose();
				}
				sqlConnection?.Dispose();
				return result;
			}
			catch (Exception ex)
			{
				if (sqlCommand != null)
				{
					sqlCommand.Dispose();
				}
				sqlConnection?.Dispose();
				BLException = new ApplicationException("(CE10501)" + ex.Message);
				BLException.Source = "ControlEnvironment";
				throw BLException;
			}
		}

		/// <summary>
		/// DBType 1 or 2 converts any scalar to text, with NULL or no row becoming an empty string;
		/// 0 and other values require a string result and return null when there is no row.
		/// </summary>
		public string GetCALLEDORSingleValueFromDB(string SQLQury, int DBType)
		{
			string result = "";
			SqlConnection sqlConnection = null;
			SqlCommand sqlCommand = null;
			try
			{
				sqlConnection = GetSQLConnection();
				sqlConnection.Open();
				sqlCommand = GetSQLCommand();
				sqlCommand.Connection = sqlConnection;
				sqlCommand.CommandText = SQLQury;
				switch (DBType)
				{
				case 0:
					result = (string)sqlCommand.ExecuteScalar();
					break;
				case 1:
					result = Convert.ToString(sqlCommand.ExecuteScalar());
					break;
				case 2:
					result = Convert.ToString(sqlCommand.ExecuteScalar());
					break;
				default:
					result = (string)sqlCommand.ExecuteScalar();
					break;
				}
				if (sqlCommand != null)
				{
					sqlCommand.Dispose();
				}
				sqlConnection?.Dispose();
				return result;
			}
			catch (Exception ex)
			{
				if (sqlCommand != null)
				{
					sqlCommand.Dispose();
				}
				sqlConnection?.Dispose();
				BLException = new ApplicationException("(CE10501)" + ex.Message);
				BLException.Source = "ControlEnvironment";
				throw BLException;
			}
		}

		/// <summary>
		/// Refreshes both note IDs for the current case and service. A query that finds no row
		/// fails when null is unboxed to int and sets that note to -1.
		/// </summary>
		public void GetCaseServiceNotes()
		{
			if (intCaseID <= 0 || intServiceID < 0)
			{
				// Invalid IDs reset both notes first, but the queries below still run and set each
				// note again.
				intCaseNote = (intServiceNote = -1);
			}
			SqlConnection sqlConnection = null;
			SqlCommand sqlCommand = null;
			try
			{
				sqlConnection = GetSQLConnection();
				sqlConnection.Open();
				sqlCommand = GetSQLCommand();
				sqlCommand.Connection = sqlConnection;
				sqlCommand.CommandText = $"select NoteID FROM CALLEDOR_Case_MSTR WHERE CaseID={intCaseID}";
				try
				{
					intCaseNote = (int)sqlCommand.ExecuteScalar();
				}
				catch
				{
					intCaseNote = -1;
				}
				sqlCommand.CommandText = $"select NoteID FROM CALLEDOR_Case_Service WHERE CaseID={intCaseID} and ServiceID = {intServiceID}";
				try
				{
					intServiceNote = (int)sqlCommand.ExecuteScalar();
				}
				catch
				{
					intServiceNote = -1;
				}
				if (sqlCommand != null)
				{
					sqlCommand.Dispose();
				}
				sqlConnection?.Dispose();
			}
			catch (Exception ex)
			{
				if (sqlCommand != null)
				{
					sqlCommand.Dispose();
				}
				sqlConnection?.Dispose();
				BLException = new ApplicationException("(CE00891)" + ex.Message);
				BLException.Source = "ControlEnvironment";
				throw BLException;
			}
		}

		/// <summary>
		/// Returns false and shows the message instead of throwing. Parameter objects stay attached
		/// to this command afterwards, so the same SqlParameter instances cannot be added to a
		/// later call.
		/// </summary>
		public bool ExecuteSQL(string SQL, SqlParameter[] parms = null)
		{
			SqlConnection sqlConnection = GetSQLConnection();
			SqlCommand sqlCommand = GetSQLCommand();
			try
			{
				sqlConnection.Open();
				sqlCommand.CommandText = SQL;
				sqlCommand.Parameters.Clear();
				if (parms != null)
				{
					sqlCommand.Parameters.AddRange(parms);
				}
				try
				{
					sqlCommand.ExecuteNonQuery();
				}
				catch (Exception ex)
				{
					MessageBox.Show("Error in: ExecuteSQL. Wrong SQL: " + SQL + "\r\n" + "Detailes:" + ex.Message);
					sqlConnection.Close();
					return false;
				}
				sqlConnection.Close();
			}
			catch (Exception ex2)
			{
				MessageBox.Show("Error in ExecuteSQL: " + ex2.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Calls the database's DueDate function; any failure shows a message and returns StartDate
		/// unchanged.
		/// </summary>
		public DateTime CALLEDORDueDate(DateTime StartDate, int CountryID, int ProvinceID, int NoDays, int Type)
		{
			DateTime result = StartDate;
			SqlConnection sqlConnection = GetSQLConnection();
			SqlCommand sqlCommand = GetSQLCommand();
			try
			{
				sqlConnection.Open();
				sqlCommand.CommandText = "SELECT DueDate(@StartDate, @CountryID, @ProvinceID, @NoDays, @Type) as DT";
				try
				{
					sqlCommand.Parameters.Add(new SqlParameter("StartDate", StartDate));
					sqlCommand.Parameters.Add(new SqlParameter("CountryID", CountryID));
					sqlCommand.Parameters.Add(new SqlParameter("ProvinceID", ProvinceID));
					sqlCommand.Parameters.Add(new SqlParameter("NoDays", NoDays));
					sqlCommand.Parameters.Add(new SqlParameter("Type", Type));
					result = (DateTime)sqlCommand.ExecuteScalar();
				}
				catch (Exception ex)
				{
					MessageBox.Show("Error in DueDate: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				sqlConnection.Close();
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error in DueDate: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			return result;
		}

		/// <summary>
		/// No row, a query error or NULL gives the default, e.g. MAX over an empty table gives NULL
		/// and so DefaultValue; a non-int result throws InvalidCastException.
		/// </summary>
		public int GetScalarWithDef(string SQL, int DefaultValue)
		{
			object scalar = GetScalar(SQL);
			if (scalar == null || scalar == DBNull.Value)
			{
				return DefaultValue;
			}
			return (int)scalar;
		}

		/// <summary>
		/// Errors from the query itself are swallowed and give null; a failure to open the
		/// connection shows a message and also gives null, while ThreadAbortException is rethrown.
		/// </summary>
		public object GetScalar(string SQL)
		{
			object result = null;
			SqlConnection sqlConnection = GetSQLConnection();
			SqlCommand sqlCommand = GetSQLCommand();
			try
			{
				sqlConnection.Open();
				sqlCommand.CommandText = SQL;
				try
				{
					result = sqlCommand.ExecuteScalar();
				}
				catch
				{
				}
				sqlConnection.Close();
			}
			catch (ThreadAbortException ex)
			{
				throw ex;
			}
			catch (Exception ex2)
			{
				MessageBox.Show("Error in GetScalar: " + ex2.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			return result;
		}

		/// <summary>
		/// Binds the first result table to the grid, or sets the grid to null when the table has no
		/// rows; errors are shown with code TMCMENV0001 rather than thrown.
		/// </summary>
		public void FillDataGrid(string INQuery, GridControl INGridControl)
		{
			DataSet dataSet = new DataSet();
			SqlConnection sqlConnection = null;
			SqlCommand sqlCommand = null;
			try
			{
				sqlConnection = GetSQLConnection();
				sqlConnection.Open();
				sqlCommand = GetSQLCommand();
				sqlCommand.Connection = sqlConnection;
				sqlCommand.CommandText = INQuery;
				new SqlDataAdapter(sqlCommand).Fill(dataSet);
				if (dataSet.Tables[0].Rows.Count > 0)
				{
					try
					{
						INGridControl.DataSource = dataSet.Tables[0];
						sqlConnection.Close();
					}
					catch
					{
					}
				}
				else
				{
					INGridControl.DataSource = null;
				}
				if (sqlConnection != null)
				{
					sqlConnection.Dispose();
				}
				if (sqlCommand != null)
				{
					sqlCommand.Dispose();
				}
			}
			catch (Exception ex)
			{
				if (sqlConnection != null)
				{
					sqlConnection.Dispose();
				}
				if (sqlCommand != null)
				{
					sqlCommand.Dispose();
				}
				MessageBox.Show("(TMCMENV0001)-" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// Same as FillDataGrid, but when ExternalConnection is true it uses a new connection built
		/// from ExternalPrimaryConnectionString.
		/// </summary>
		public void FillDataGrid(string INQuery, GridControl INGridControl, bool ExternalConnection)
		{
			DataSet dataSet = new DataSet();
			SqlConnection sqlConnection = null;
			SqlCommand sqlCommand = null;
			try
			{
				sqlConnection = ((!ExternalConnection) ? GetSQLConnection() : new SqlConnection(ExternalPrimaryConnectionString));
				sqlConnection.Open();
				sqlCommand = GetSQLCommand();
				sqlCommand.Connection = sqlConnection;
				sqlCommand.CommandText = INQuery;
				new SqlDataAdapter(sqlCommand).Fill(dataSet);
				if (dataSet.Tables[0].Rows.Count > 0)
				{
					try
					{
						INGridControl.DataSource = dataSet.Tables[0];
						sqlConnection.Close();
					}
					catch
					{
					}
				}
				else
				{
					INGridControl.DataSource = null;
				}
				if (sqlConnection != null)
				{
					sqlConnection.Dispose();
				}
				if (sqlCommand != null)
				{
					sqlCommand.Dispose();
				}
			}
			catch (Exception ex)
			{
				if (sqlConnection != null)
				{
					sqlConnection.Dispose();
				}
				if (sqlCommand != null)
				{
					sqlCommand.Dispose();
				}
				MessageBox.Show("(TMCMENV0001)-" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// The ref table is replaced by the query result, so the caller's variable ends up pointing
		/// at the new table. Column 0 becomes the value and column 1 the display, so the query
		/// needs at least two columns.
		/// </summary>
		public void FillLookupEditControl(string INQuery, LookUpEdit INLookupEdit, ref DataTable INDataTable)
		{
			try
			{
				if (INDataTable == null)
				{
					INDataTable = new DataTable();
				}
				INDataTable = SQLLookUpEditValues(ConnectionString, INQuery);
				INLookupEdit.Properties.DataSource = INDataTable;
				INLookupEdit.Properties.DisplayMember = INDataTable.Columns[1].Caption;
				INLookupEdit.Properties.ValueMember = INDataTable.Columns[0].Caption;
				INLookupEdit.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
			}
			catch (Exception ex)
			{
				MessageBox.Show("(TMCMENV0002)-" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// Fills a DataSet on a connection from GetSQLConnection and returns its first table;
		/// errors dispose the connection and are rethrown to FillLookupEditControl.
		/// </summary>
		private DataTable SQLLookUpEditValues(string ConenctionString, string CommandString)
		{
			DataSet dataSet = new DataSet();
			SqlConnection sqlConnection = null;
			try
			{
				sqlConnection = GetSQLConnection();
				sqlConnection.Open();
				SqlCommand sqlCommand = sqlConnection.CreateCommand();
				sqlCommand.CommandText = CommandString;
				SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
				dataSet.Clear();
				sqlDataAdapter.Fill(dataSet);
				sqlConnection.Close();
				return dataSet.Tables[0];
			}
			catch (Exception ex)
			{
				if (sqlConnection != null)
				{
					sqlConnection.Dispose();
				}
				throw ex;
			}
		}

		/// <summary>
		/// The connection from GetSQLConnection is never opened here; SqlDataAdapter.Fill opens and
		/// closes the command's connection, which GetSQLCommand took from scMain.
		/// </summary>
		public int LoadLookUp(LookUpEdit le, string sql, string DisplayColumn, string ValueColumn, string[] cols = null)
		{
			try
			{
				DataSet dataSet = new DataSet();
				GetSQLConnection();
				SqlCommand sqlCommand = GetSQLCommand();
				// System variables are replaced in the SQL text before it runs, so the query may
				// use tokens such as @UserID.
				sql = ReplaceSystemVarsInString(sql);
				sqlCommand.CommandText = sql;
				SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
				dataSet.Clear();
				sqlDataAdapter.Fill(dataSet, "Data");
				BindingSource bindingSource = new BindingSource(dataSet, "Data");
				le.Properties.DataSource = bindingSource;
				DevExpress.XtraEditors.Controls.LookUpColumnInfoCollection columns = le.Properties.Columns;
				columns.Clear();
				// With no column list, every result column is shown in the popup in result order.
				if (cols == null)
				{
					cols = new string[dataSet.Tables["Data"].Columns.Count];
					for (int i = 0; i < dataSet.Tables["Data"].Columns.Count; i++)
					{
						cols[i] = dataSet.Tables["Data"].Columns[i].ColumnName;
					}
				}
				for (int j = 0; j < cols.Length; j++)
				{
					columns.Add(new DevExpress.XtraEditors.Controls.LookUpColumnInfo(cols[j], 0));
				}
				le.Properties.DisplayMember = DisplayColumn;
				le.Properties.ValueMember = ValueColumn;
				// Outside developer mode a PBHeaderID column is hidden in preference to the value
				// column; only one of the two is hidden.
				if (!IsDev)
				{
					if (le.Properties.Columns["PBHeaderID"] != null)
					{
						le.Properties.Columns["PBHeaderID"].Visible = false;
					}
					else if (le.Properties.Columns[ValueColumn] != null)
					{
						le.Properties.Columns[ValueColumn].Visible = false;
					}
				}
				if (sql.ToLower().Contains("setup_dualid_component") || sql.ToLower().Contains("setup_tripleid_hdr") || sql.ToLower().Contains("setup_tripleid_details"))
				{
					if (!IsDev)
					{
						le.Properties.ShowHeader = false;
					}
				}
				le.Properties.BestFitMode = DevExpress.XtraEditors.Controls.BestFitMode.BestFitResizePopup;
				le.Properties.SearchMode = DevExpress.XtraEditors.Controls.SearchMode.AutoComplete;
				// Index 1 is the second popup column, so the auto-complete search needs at least
				// two columns.
				le.Properties.AutoSearchColumnIndex = 1;
				// Returns the row count on success and -1 after showing an error.
				return dataSet.Tables["Data"].Rows.Count;
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error in fnc: LoadLookUp System Error: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return -1;
			}
		}

		/// <summary>
		/// CommandBehavior.CloseConnection ties the connection to the reader, so the caller must
		/// dispose the reader to release the connection.
		/// </summary>
		public SqlDataReader LoadReader(string SQLQury)
		{
			SqlConnection sqlConnection = null;
			SqlCommand sqlCommand = null;
			SqlDataReader sqlDataReader = null;
			try
			{
				sqlConnection = GetSQLConnection();
				sqlConnection.Open();
				sqlCommand = GetSQLCommand();
				sqlCommand.Connection = sqlConnection;
				sqlCommand.CommandType = CommandType.Text;
				sqlCommand.CommandText = SQLQury;
				sqlDataReader = sqlCommand.ExecuteReader(CommandBehavior.CloseConnection);
				return sqlDataReader;
			}
			catch (Exception ex)
			{
				if (sqlCommand != null)
				{
					sqlCommand.Dispose();
				}
				sqlConnection?.Dispose();
				sqlDataReader?.Dispose();
				BLException = new ApplicationException("(CE10501)" + ex.Message);
				BLException.Source = "ControlEnvironment";
				throw BLException;
			}
		}

		/// <summary>
		/// Decrypts the Base64 text that KljucRastavi produces; both methods derive the same key
		/// from the same phrase and salt and use the same initial vector.
		/// </summary>
		private string KljucSastavi(string INText)
		{
			string strInitVector = "IV_PLACEHOLDER";
			string strSalt = "SALT_PLACEHOLDER_A";
			byte[] initVectorBytes = Encoding.ASCII.GetBytes(strInitVector);
			byte[] saltBytes = Encoding.ASCII.GetBytes(strSalt);
			string strPasswordPhrase = "KEY_PLACEHOLDER_A";
			byte[] cipherTextBytes = Convert.FromBase64String(INText);
			// PasswordDeriveBytes with SHA1 and two iterations yields 32 bytes, an AES-256 key;
			// the ASCII bytes of the vector string must match Rijndael's 16-byte block or
			// CreateDecryptor throws.
			byte[] keyBytes = new PasswordDeriveBytes(strPasswordPhrase, saltBytes, "SHA1", 2).GetBytes(256 / 8);
			ICryptoTransform transform = new RijndaelManaged
			{
				Mode = CipherMode.CBC
			}.CreateDecryptor(keyBytes, initVectorBytes);
			MemoryStream stream = new MemoryStream(cipherTextBytes);
			CryptoStream cryptoStream = new CryptoStream(stream, transform, CryptoStreamMode.Read);
			byte[] plainTextBytes = new byte[cipherTextBytes.Length];
			// The byte count that Read reports sets the string length, so the padding bytes left
			// at the end of the buffer are ignored.
			int decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
			stream.Close();
			cryptoStream.Close();
			return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
		}

		/// <summary>
		/// Encrypts the UTF-8 bytes of the text; FlushFinalBlock writes the last padded block
		/// before the array is read out and turned into Base64.
		/// </summary>
		public string KljucRastavi(string INText)
		{
			string strInitVector = "IV_PLACEHOLDER";
			string strSalt = "SALT_PLACEHOLDER_A";
			byte[] initVectorBytes = Encoding.ASCII.GetBytes(strInitVector);
			byte[] saltBytes = Encoding.ASCII.GetBytes(strSalt);
			string strPasswordPhrase = "KEY_PLACEHOLDER_A";
			byte[] plainTextBytes = Encoding.UTF8.GetBytes(INText);
			byte[] keyBytes = new PasswordDeriveBytes(strPasswordPhrase, saltBytes, "SHA1", 2).GetBytes(256 / 8);
			ICryptoTransform transform = new RijndaelManaged
			{
				Mode = CipherMode.CBC
			}.CreateEncryptor(keyBytes, initVectorBytes);
			MemoryStream memoryStream = new MemoryStream();
			CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write);
			cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
			cryptoStream.FlushFinalBlock();
			byte[] cipherTextBytes = memoryStream.ToArray();
			memoryStream.Close();
			cryptoStream.Close();
			return Convert.ToBase64String(cipherTextBytes);
		}

		/// <summary>
		/// The single-argument call resolves to this overload rather than the one with the optional
		/// salt. Blank input returns empty, null input throws at Trim, and text that is not Base64
		/// throws FormatException.
		/// </summary>
		public string DecryptCALLEDOR(string INText)
		{
			if (INText.Trim() == string.Empty)
			{
				return string.Empty;
			}
			string strInitVector = "IV_PLACEHOLDER_B";
			string strSalt = "SALT_PLACEHOLDER_B";
			byte[] initVectorBytes = Encoding.ASCII.GetBytes(strInitVector);
			byte[] saltBytes = Encoding.ASCII.GetBytes(strSalt);
			string strPasswordPhrase = "KEY_PLACEHOLDER_B";
			byte[] cipherTextBytes = Convert.FromBase64String(INText);
			byte[] keyBytes = new PasswordDeriveBytes(strPasswordPhrase, saltBytes, "SHA1", 2).GetBytes(256 / 8);
			ICryptoTransform transform = new RijndaelManaged
			{
				Mode = CipherMode.CBC
			}.CreateDecryptor(keyBytes, initVectorBytes);
			MemoryStream stream = new MemoryStream(cipherTextBytes);
			CryptoStream cryptoStream = new CryptoStream(stream, transform, CryptoStreamMode.Read);
			byte[] plainTextBytes = new byte[cipherTextBytes.Length];
			int decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
			stream.Close();
			cryptoStream.Close();
			return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
		}

		/// <summary>
		/// Lets the caller vary the salt, which changes the derived key; text must be decrypted
		/// with the salt it was encrypted with.
		/// </summary>
		public string DecryptCALLEDOR(string INText, string salt = "SALT_PLACEHOLDER_B")
		{
			if (INText.Trim() == string.Empty)
			{
				return string.Empty;
			}
			string strInitVector = "IV_PLACEHOLDER_B";
			byte[] initVectorBytes = Encoding.ASCII.GetBytes(strInitVector);
			byte[] saltBytes = Encoding.ASCII.GetBytes(salt);
			string strPasswordPhrase = "KEY_PLACEHOLDER_B";
			byte[] cipherTextBytes = Convert.FromBase64String(INText);
			byte[] keyBytes = new PasswordDeriveBytes(strPasswordPhrase, saltBytes, "SHA1", 2).GetBytes(256 / 8);
			ICryptoTransform transform = new RijndaelManaged
			{
				Mode = CipherMode.CBC
			}.CreateDecryptor(keyBytes, initVectorBytes);
			MemoryStream stream = new MemoryStream(cipherTextBytes);
			CryptoStream cryptoStream = new CryptoStream(stream, transform, CryptoStreamMode.Read);
			byte[] plainTextBytes = new byte[cipherTextBytes.Length];
			int decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
			stream.Close();
			cryptoStream.Close();
			return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
		}

		/// <summary>
		/// Encrypt counterpart of the single-argument DecryptCALLEDOR, with the same phrase, salt
		/// and vector.
		/// </summary>
		public string EncryptCALLEDOR(string INText)
		{
			string strInitVector = "IV_PLACEHOLDER_B";
			string strSalt = "SALT_PLACEHOLDER_B";
			byte[] initVectorBytes = Encoding.ASCII.GetBytes(strInitVector);
			byte[] saltBytes = Encoding.ASCII.GetBytes(strSalt);
			string strPasswordPhrase = "KEY_PLACEHOLDER_B";
			byte[] plainTextBytes = Encoding.UTF8.GetBytes(INText);
			byte[] keyBytes = new PasswordDeriveBytes(strPasswordPhrase, saltBytes, "SHA1", 2).GetBytes(256 / 8);
			ICryptoTransform transform = new RijndaelManaged
			{
				Mode = CipherMode.CBC
			}.CreateEncryptor(keyBytes, initVectorBytes);
			MemoryStream memoryStream = new MemoryStream();
			CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write);
			cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
			cryptoStream.FlushFinalBlock();
			byte[] cipherTextBytes = memoryStream.ToArray();
			memoryStream.Close();
			cryptoStream.Close();
			return Convert.ToBase64String(cipherTextBytes);
		}

		/// <summary>
		/// Reached only when a salt is passed explicitly, because the single-argument call binds to
		/// the other overload.
		/// </summary>
		public string EncryptCALLEDOR(string INText, string salt = "SALT_PLACEHOLDER_B")
		{
			string strInitVector = "IV_PLACEHOLDER_B";
			byte[] initVectorBytes = Encoding.ASCII.GetBytes(strInitVector);
			byte[] saltBytes = Encoding.ASCII.GetBytes(salt);
			string strPasswordPhrase = "KEY_PLACEHOLDER_B";
			byte[] plainTextBytes = Encoding.UTF8.GetBytes(INText);
			byte[] keyBytes = new PasswordDeriveBytes(strPasswordPhrase, saltBytes, "SHA1", 2).GetBytes(256 / 8);
			ICryptoTransform transform = new RijndaelManaged
			{
				Mode = CipherMode.CBC
			}.CreateEncryptor(keyBytes, initVectorBytes);
			MemoryStream memoryStream = new MemoryStream();
			CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write);
			cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
			cryptoStream.FlushFinalBlock();
			byte[] cipherTextBytes = memoryStream.ToArray();
			memoryStream.Close();
			cryptoStream.Close();
			return Convert.ToBase64String(cipherTextBytes);
		}

		/// <summary>
		/// Replaces the instance's database and server names as a side effect, so the session's
		/// ConnectionString afterwards points at these values. The input must come from
		/// ProvjeriLogin, whose key settings this decryption mirrors.
		/// </summary>
		private string LoginProvjeriUDB(string INText)
		{
			strDatabaseName = "CALLEDOR";
			strServerName = "devhost.example\\TMCMSQL";
			string text = "";
			try
			{
				string s = "IV_PLACEHOLDER_A";
				string s2 = "SALT_PLACEHOLDER_C";
				byte[] bytes = Encoding.ASCII.GetBytes(s);
				byte[] bytes2 = Encoding.ASCII.GetBytes(s2);
				string s3 = "KEY_PLACEHOLDER_A";
				byte[] array = Convert.FromBase64String(INText);
				byte[] rgbKey = new PasswordDeriveBytes(s3, bytes2, "SHA1", 2).GetBytes(256 / 8);
				ICryptoTransform transform = new RijndaelManaged
				{
					Mode = CipherMode.CBC
				}.CreateDecryptor(rgbKey, bytes);
				MemoryStream stream = new MemoryStream(array);
				CryptoStream cryptoStream = new CryptoStream(stream, transform, CryptoStreamMode.Read);
				byte[] array2 = new byte[array.Length];
				int count = cryptoStream.Read(array2, 0, array2.Length);
				stream.Close();
				cryptoStream.Close();
				text = Encoding.UTF8.GetString(array2, 0, count);
			}
			catch (Exception ex)
			{
				// Decryption failures return a string starting with "(", which ProvjeriLogin
				// passes on unchanged.
				return "(CALLEDOR-ECC)" + ex.Message;
			}
			try
			{
				string[] array3 = new string[3];
				// Fields are account, user and password; a password containing a comma is cut at
				// that comma.
				array3 = text.Split(',');
				SqlConnection sqlConnection = null;
				SqlCommand sqlCommand = null;
				try
				{
					sqlConnection = new SqlConnection("Data Source=" + strServerName + ";Initial Catalog=" + strDatabaseName + ";User ID=" + array3[1] + ";Password=" + array3[2]);
					sqlConnection.Open();
					sqlCommand = GetSQLCommand();
					sqlCommand.Connection = sqlConnection;
					sqlCommand.CommandText = "SELECT RegistrationKey FROM CALLEDOR_Account_MSTR WHERE Account = @Account";
					sqlCommand.Parameters.AddWithValue("@Account", array3[0]);
					sqlCommand.ExecuteScalar();
					// The four comma fields of this result are read by ProvjeriLogin as marker,
					// expiry, account number and account level.
					string result = "SUPERISKA,999,1,0";
					if (sqlCommand != null)
					{
						sqlCommand.Dispose();
					}
					sqlConnection?.Dispose();
					return result;
				}
				catch (Exception ex2)
				{
					if (sqlCommand != null)
					{
						sqlCommand.Dispose();
					}
					sqlConnection?.Dispose();
					return "(CALLEDOR-ECQ)" + ex2.Message;
				}
			}
			catch (Exception ex3)
			{
				return "(CALLEDOR-ECS)" + ex3.Message;
			}
		}

		/// <summary>
		/// Encrypts "Account,UserName,Password" with the same key set that LoginProvjeriUDB
		/// decrypts with, then validates the result fields. With "…,999,1,0" it sets Expires 999,
		/// AccountNo 1 and AccountLevel 0 and returns "OK".
		/// </summary>
		public string ProvjeriLogin(string Account, string UserName, string Password)
		{
			string s = Account + "," + UserName + "," + Password;
			string s2 = "IV_PLACEHOLDER_A";
			string s3 = "SALT_PLACEHOLDER_C";
			byte[] bytes = Encoding.ASCII.GetBytes(s2);
			byte[] bytes2 = Encoding.ASCII.GetBytes(s3);
			byte[] bytes3 = Encoding.UTF8.GetBytes(s);
			string s4 = "KEY_PLACEHOLDER_A";
			byte[] rgbKey = new PasswordDeriveBytes(s4, bytes2, "SHA1", 2).GetBytes(256 / 8);
			ICryptoTransform transform = new RijndaelManaged
			{
				Mode = CipherMode.CBC
			}.CreateEncryptor(rgbKey, bytes);
			MemoryStream memoryStream = new MemoryStream();
			CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write);
			cryptoStream.Write(bytes3, 0, bytes3.Length);
			cryptoStream.FlushFinalBlock();
			byte[] array = memoryStream.ToArray();
			memoryStream.Close();
			cryptoStream.Close();
			string inText = Convert.ToBase64String(array);
			string text = LoginProvjeriUDB(inText);
			if (text.StartsWith("SUPERISKA"))
			{
				string[] array2 = new string[4];
				array2 = text.Split(',');
				try
				{
					// Each field is written straight into its instance field before it is checked,
					// so a rejected login can still leave earlier fields changed.
					intExpires = Convert.ToInt32(array2[1]);
				}
				catch (Exception ex)
				{
					return "(CALLEDOR-ECX) " + ex.Message;
				}
				if (intExpires < 0)
				{
					return "(CALLEDOR-ECZ) Account expired";
				}
				try
				{
					intAccountNo = Convert.ToInt32(array2[2]);
					if (intAccountNo < 1)
					{
						return "(CALLEDOR-ECYN) ";
					}
				}
				catch (Exception ex2)
				{
					return "(CALLEDOR-ECY) " + ex2.Message;
				}
				try
				{
					intAccountLevel = Convert.ToInt32(array2[3]);
					// Level must lie between 0 and 3; 4 returns ECLN after the field has already
					// been stored.
					if (intAccountLevel < 0 || intAccountLevel > 3)
					{
						return "(CALLEDOR-ECLN) ";
					}
				}
				catch (Exception ex3)
				{
					return "(CALLEDOR-ECL) " + ex3.Message;
				}
				return "OK";
			}
			// Any other text starting with "(" is an error code from the database step and is
			// returned as is.
			if (text.StartsWith("("))
			{
				return text;
			}
			return "(CALLEDOR-ECW) Invalid error code";
		}

		/// <summary>
		/// Matches the RemoteCertificateValidationCallback signature and ignores the reported
		/// SslPolicyErrors. It accepts only a certificate with the expected subject and a non-empty
		/// thumbprint whose lower-case MD5 hex matches the stored value; SetThumbprint must have
		/// run first.
		/// </summary>
		public bool customXertificateValidation(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors error)
		{
			X509Certificate2 x509Certificate = (X509Certificate2)cert;
			return x509Certificate.Subject == "CN=server.example" && !string.IsNullOrEmpty(x509Certificate.Thumbprint) && CertificateEqual(DMFSThumbprint, getErrorReport2(x509Certificate.Thumbprint.ToLower()));
		}

		/// <summary>
		/// Loads the stored value once from the setup table, lower-cases it and seals it; an empty
		/// or missing setting throws, and later calls keep the first value.
		/// </summary>
		public void SetThumbprint()
		{
			if (DMFSThumbprint == null)
			{
				string setupSystemValue = GetSetupSystemValue("DMFSThumbprint", "");
				if (string.IsNullOrEmpty(setupSystemValue))
				{
					throw new Exception("DMFS Error 98343");
				}
				DMFSThumbprint = getSecureString(setupSystemValue.ToLower().ToCharArray());
				DMFSThumbprint.MakeReadOnly();
			}
		}

		/// <summary>
		/// Copies the characters into a SecureString and makes it read-only, so no further
		/// characters can be appended.
		/// </summary>
		private SecureString getSecureString(char[] input)
		{
			SecureString secureString = new SecureString();
			foreach (char c in input)
			{
				secureString.AppendChar(c);
			}
			secureString.MakeReadOnly();
			return secureString;
		}

		/// <summary>
		/// Reads 32 characters starting at index 2 of the stored string and compares them ordinally
		/// with the certificate hash. A stored value shorter than 34 characters makes Substring
		/// throw, which returns false.
		/// </summary>
		private bool CertificateEqual(SecureString thumbprint, string certificateTP)
		{
			if (thumbprint == null)
			{
				throw new ArgumentNullException("s1");
			}
			if (certificateTP == null)
			{
				throw new ArgumentNullException("s2");
			}
			IntPtr intPtr = IntPtr.Zero;
			try
			{
				intPtr = Marshal.SecureStringToBSTR(thumbprint);
				string text = Marshal.PtrToStringBSTR(intPtr);
				try
				{
					return text.Substring(2, 32).Equals(certificateTP);
				}
				catch
				{
					return false;
				}
			}
			finally
			{
				if (intPtr != IntPtr.Zero)
				{
					// The BSTR copy is zeroed and freed on every path, including the early return
					// from inside the try.
					Marshal.ZeroFreeBSTR(intPtr);
				}
			}
		}

		/// <summary>
		/// MD5 gives 16 bytes, each written as two lower-case hex characters, 32 in all; e.g. byte
		/// 0x0A adds '0' then 'a'.
		/// </summary>
		public SecureString getErrorReport(string value)
		{
			SecureString secureString = new SecureString();
			MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
			byte[] bytes = Encoding.ASCII.GetBytes(value);
			bytes = md5.ComputeHash(bytes);
			for (int i = 0; i < bytes.Length; i++)
			{
				secureString.AppendChar(bytes[i].ToString("x2").ToLower().ToCharArray()[0]);
				secureString.AppendChar(bytes[i].ToString("x2").ToLower().ToCharArray()[1]);
			}
			secureString.MakeReadOnly();
			return secureString;
		}

		/// <summary>
		/// Same hashing as getErrorReport but returns a plain string; customXertificateValidation
		/// compares this with the stored thumbprint.
		/// </summary>
		public string getErrorReport2(string value)
		{
			string text = "";
			MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
			byte[] bytes = Encoding.ASCII.GetBytes(value);
			bytes = md5.ComputeHash(bytes);
			for (int i = 0; i < bytes.Length; i++)
			{
				text += bytes[i].ToString("x2").ToLower();
			}
			return text;
		}

		/// <summary>
		/// Skipped while IsRestoring is true. Each view is saved as
		/// UserAppDataPath\Layout\UserID\TopLevel-Parent-Grid-View.xml, so the grid needs a parent
		/// and a top-level control, or the error is shown and false returned.
		/// </summary>
		public bool SaveGridLayout(params GridControl[] grids)
		{
			try
			{
				if (IsRestoring)
				{
					return false;
				}
				foreach (GridControl grid in grids)
				{
					if (grid == null || grid.Views.Count == 0)
					{
						continue;
					}
					DirectoryInfo directoryInfo = new DirectoryInfo(Application.UserAppDataPath + "\\Layout\\" + UserID);
					if (!directoryInfo.Exists)
					{
						directoryInfo.Create();
					}
					(from BaseView v in grid.Views.Cast<BaseView>()
						select v).ToList().ForEach(delegate(BaseView v)
					{
						v.SaveLayoutToXml(Application.UserAppDataPath + "\\Layout\\" + UserID + "\\" + grid.TopLevelControl.Name + "-" + grid.Parent.Name + "-" + grid.Name + "-" + v.Name + ".xml");
					});
				}
				return true;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Error - SaveGridLayout", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return false;
			}
		}

		/// <summary>
		/// Same as SaveGridLayout, with "-" and the extension added before ".xml" so that one grid
		/// can keep several layouts.
		/// </summary>
		public bool SaveGridLayout(string Extension, params GridControl[] grids)
		{
			try
			{
				if (IsRestoring)
				{
					return false;
				}
				foreach (GridControl grid in grids)
				{
					if (grid == null || grid.Views.Count == 0)
					{
						continue;
					}
					DirectoryInfo directoryInfo = new DirectoryInfo(Application.UserAppDataPath + "\\Layout\\" + UserID);
					if (!directoryInfo.Exists)
					{
						directoryInfo.Create();
					}
					(from BaseView v in grid.Views.Cast<BaseView>()
						select v).ToList().ForEach(delegate(BaseView v)
					{
						v.SaveLayoutToXml(Application.UserAppDataPath + "\\Layout\\" + UserID + "\\" + grid.TopLevelControl.Name + "-" + grid.Parent.Name + "-" + grid.Name + "-" + v.Name + "-" + Extension + ".xml");
					});
				}
				return true;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Error - SaveGridLayout", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return false;
			}
		}

		/// <summary>
		/// A missing user layout folder returns false at the first grid with views, so later grids
		/// are not restored; views without a saved file keep their current layout.
		/// </summary>
		public bool LoadGridLayout(params GridControl[] grids)
		{
			try
			{
				foreach (GridControl grid in grids)
				{
					if (grid == null || grid.Views.Count == 0)
					{
						continue;
					}
					DirectoryInfo directoryInfo = new DirectoryInfo(Application.UserAppDataPath + "\\Layout\\" + UserID);
					if (!directoryInfo.Exists)
					{
						return false;
					}
					(from BaseView v in grid.Views.Cast<BaseView>()
						select v).ToList().ForEach(delegate(BaseView v)
					{
						FileInfo fileInfo = new FileInfo(Application.UserAppDataPath + "\\Layout\\" + UserID + "\\" + grid.TopLevelControl.Name + "-" + grid.Parent.Name + "-" + grid.Name + "-" + v.Name + ".xml");
						if (fileInfo.Exists)
						{
							v.RestoreLayoutFromXml(fileInfo.FullName);
						}
					});
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Error - LoadGridLayout", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Restores the extension-specific files written by SaveGridLayout(string, …), following
		/// the same folder rule.
		/// </summary>
		public bool LoadGridLayout(string Extension, params GridControl[] grids)
		{
			try
			{
				foreach (GridControl grid in grids)
				{
					if (grid == null || grid.Views.Count == 0)
					{
						continue;
					}
					DirectoryInfo directoryInfo = new DirectoryInfo(Application.UserAppDataPath + "\\Layout\\" + UserID);
					if (!directoryInfo.Exists)
					{
						return false;
					}
					(from BaseView v in grid.Views.Cast<BaseView>()
						select v).ToList().ForEach(delegate(BaseView v)
					{
						FileInfo fileInfo = new FileInfo(Application.UserAppDataPath + "\\Layout\\" + UserID + "\\" + grid.TopLevelControl.Name + "-" + grid.Parent.Name + "-" + grid.Name + "-" + v.Name + "-" + Extension + ".xml");
						if (fileInfo.Exists)
						{
							v.RestoreLayoutFromXml(fileInfo.FullName);
						}
					});
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Error - LoadGridLayout", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Each view is first reset from the registry layout stored under its own name, then its
		/// saved file is deleted; a missing folder returns false after the reset has already
		/// happened.
		/// </summary>
		public bool DeleteGridLayout(List<GridControl> grids)
		{
			try
			{
				{
					foreach (GridControl grid in grids)
					{
						if (grid == null || grid.Views.Count == 0)
						{
							continue;
						}
						IEnumerable<BaseView> enumerable = grid.Views.Cast<BaseView>();
						enumerable.ToList().ForEach(delegate(BaseView v)
						{
							v.RestoreLayoutFromRegistry(v.Name);
						});
						DirectoryInfo directoryInfo = new DirectoryInfo(Application.UserAppDataPath + "\\Layout\\" + UserID);
						if (!directoryInfo.Exists)
						{
							return false;
						}
						enumerable.ToList().ForEach(delegate(BaseView v)
						{
							FileInfo fileInfo = new FileInfo(Application.UserAppDataPath + "\\Layout\\" + UserID + "\\" + grid.TopLevelControl.Name + "-" + grid.Parent.Name + "-" + grid.Name + "-" + v.Name + ".xml");
							if (fileInfo.Exists)
							{
								fileInfo.Delete();
							}
						});
					}
					return true;
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Error - LoadGridLayout", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return false;
			}
		}

		/// <summary>
		/// Same reset and delete for the extension-specific files.
		/// </summary>
		public bool DeleteGridLayout(string Extension, List<GridControl> grids)
		{
			try
			{
				foreach (GridControl grid in grids)
				{
					if (grid == null || grid.Views.Count == 0)
					{
						continue;
					}
					IEnumerable<BaseView> enumerable = grid.Views.Cast<BaseView>();
					enumerable.ToList().ForEach(delegate(BaseView v)
					{
						v.RestoreLayoutFromRegistry(v.Name);
					});
					DirectoryInfo directoryInfo = new DirectoryInfo(Application.UserAppDataPath + "\\Layout\\" + UserID);
					if (!directoryInfo.Exists)
					{
						return false;
					}
					enumerable.ToList().ForEach(delegate(BaseView v)
					{
						FileInfo fileInfo = new FileInfo(Application.UserAppDataPath + "\\Layout\\" + UserID + "\\" + grid.TopLevelControl.Name + "-" + grid.Parent.Name + "-" + grid.Name + "-" + v.Name + "-" + Extension + ".xml");
						if (fileInfo.Exists)
						{
							fileInfo.Delete();
						}
					});
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Error - LoadGridLayout", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Built once and cached: LanguageID 1 selects fr-CA and every other value selects en-CA.
		/// The files are read from StartupPath\Dictionaries\fr_CA (or en_CA), which holds the .dic,
		/// .aff and Custom.dic files.
		/// </summary>
		public SpellChecker LoadDictionaries()
		{
			try
			{
				if (spellChecker != null)
				{
					return spellChecker;
				}
				if (sharedDictionaryStorage == null)
				{
					sharedDictionaryStorage = new SharedDictionaryStorage();
				}
				if (spellChecker == null)
				{
					spellChecker = new SpellChecker();
				}
				string strCultureName = ((LanguageID != 1) ? "en-CA" : "fr-CA");
				CultureInfo cultureInfo = new CultureInfo(strCultureName);
				spellChecker.Culture = cultureInfo;
				string strDictionaryName = strCultureName.Replace('-', '_');
				string dictionaryPath = $"{Application.StartupPath}\\Dictionaries\\{strDictionaryName}\\{strDictionaryName}.dic";
				string customDictionaryPath = $"{Application.StartupPath}\\Dictionaries\\{strDictionaryName}\\Custom.dic";
				string grammarPath = $"{Application.StartupPath}\\Dictionaries\\{strDictionaryName}\\{strDictionaryName}.aff";
				HunspellDictionary hunspellDictionary = new HunspellDictionary
				{
					DictionaryPath = dictionaryPath,
					GrammarPath = grammarPath,
					Culture = cultureInfo
				};
				// Clearing first keeps the shared storage from gathering duplicate dictionaries;
				// the custom dictionary is added before the Hunspell one.
				sharedDictionaryStorage.Dictionaries.Clear();
				SpellCheckerCustomDictionary spellCheckerCustomDictionary = new SpellCheckerCustomDictionary
				{
					DictionaryPath = customDictionaryPath,
					Culture = cultureInfo
				};
				sharedDictionaryStorage.Dictionaries.Add(spellCheckerCustomDictionary);
				dictionaryToLoad = hunspellDictionary;
				customDictionaryToLoad = spellCheckerCustomDictionary;
				sharedDictionaryStorage.Dictionaries.Add(hunspellDictionary);
				spellChecker.SpellCheckMode = SpellCheckMode.AsYouType;
				return spellChecker;
			}
			catch
			{
				// Any failure returns null, and since spellChecker may already be assigned, a
				// later call can return that partly set-up checker.
				return null;
			}
		}

		/// <summary>
		/// With permissions disabled every action is granted. Otherwise it returns the names of the
		/// active preferences of the named active resource that the user or the role grants, or an
		/// empty list when the resource is unknown.
		/// </summary>
		public List<string> CheckPermissions(string resourceName, bool forceReloadPermissions = false)
		{
			List<string> lista = new List<string>();
			if (PermissionsDisabled)
			{
				lista.AddRange(new string[6] { "Visible", "Insert Enabled", "Update Enabled", "Delete Enabled", "Print Enabled", "Configure Enabled" });
				return lista;
			}
			try
			{
				LoadPermissionsTables(forceReloadPermissions);
				int resourceID = -1;
				DataRow dataRow = tblResources.AsEnumerable().FirstOrDefault((DataRow x) => x.Field<string>("Name") == resourceName && x.Field<bool>("IsActive"));
				if (dataRow == null)
				{
					return lista;
				}
				resourceID = dataRow.Field<int>("RowID");
				tblPreferences.AsEnumerable().ToList().Where((DataRow x) => x.Field<bool>("IsActive") && x.Field<int?>("ResourceID") == resourceID)
					.ToList()
					.ForEach(delegate(DataRow x)
					{
						// A user with any row in the user-permission table, for any resource, is
						// judged only by user rows, so role grants no longer apply to that user
						// anywhere.
						if (tblUserPermissions.AsEnumerable().FirstOrDefault((DataRow y) => y.Field<int>("RegUserID") == intUserID) != null)
						{
							if (tblUserPermissions.AsEnumerable().FirstOrDefault((DataRow y) => y.Field<int>("RegUserID") == intUserID && y.Field<int>("RoleID") == intRoleID && y.Field<int>("ResourceID") == resourceID && y.Field<int>("PreferenceID") == x.Field<int>("RowID"))?.Field<int?>("RowID").HasValue == true)
							{
								lista.Add(x.Field<string>("Name"));
							}
						}
						else if (tblRolePermissions.AsEnumerable().FirstOrDefault((DataRow y) => y.Field<int>("RoleID") == intRoleID && y.Field<int>("ResourceID") == resourceID && y.Field<int>("PreferenceID") == x.Field<int>("RowID")) != null)
						{
							lista.Add(x.Field<string>("Name"));
						}
					});
				return lista;
			}
			catch (ThreadAbortException ex)
			{
				throw ex;
			}
			catch (Exception ex2)
			{
				// Errors such as a NULL IsActive failing Field<bool> show a message and return
				// whatever names were gathered so far.
				XtraMessageBox.Show(ex2.Message, "Error");
				return lista;
			}
		}

		/// <summary>
		/// The load is skipped when any one of the four tables is already present;
		/// forceReloadPermissions reloads all four into a new DataSet.
		/// </summary>
		private void LoadPermissionsTables(bool forceReloadPermissions)
		{
			if (!forceReloadPermissions && (tblPreferences != null || tblResources != null || tblRolePermissions != null || tblUserPermissions != null))
			{
				return;
			}
			try
			{
				DataSet dataSet = new DataSet();
				using (SqlConnection sqlConnection = GetSQLConnection())
				{
					if (sqlConnection.State == ConnectionState.Closed)
					{
						sqlConnection.Open();
					}
					using (SqlCommand sqlCommand = GetSQLCommand())
					{
						sqlCommand.CommandText = "select * from EXSYS_Preferences";
						sqlCommand.Connection = sqlConnection;
						using (SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand))
						{
							sqlDataAdapter.Fill(dataSet, "EXSYS_Preferences");
							tblPreferences = dataSet.Tables["EXSYS_Preferences"];
						}
						sqlCommand.CommandText = "select * from EXSYS_Resources";
						using (SqlDataAdapter sqlDataAdapter2 = new SqlDataAdapter(sqlCommand))
						{
							sqlDataAdapter2.Fill(dataSet, "EXSYS_Resources");
							tblResources = dataSet.Tables["EXSYS_Resources"];
						}
						sqlCommand.CommandText = "select * from EXSYS_Role_Permissions";
						using (SqlDataAdapter sqlDataAdapter3 = new SqlDataAdapter(sqlCommand))
						{
							sqlDataAdapter3.Fill(dataSet, "EXSYS_Role_Permissions");
							tblRolePermissions = dataSet.Tables["EXSYS_Role_Permissions"];
						}
						sqlCommand.CommandText = "select * from EXSYS_User_Permissions";
						using (SqlDataAdapter sqlDataAdapter4 = new SqlDataAdapter(sqlCommand))
						{
							sqlDataAdapter4.Fill(dataSet, "EXSYS_User_Permissions");
							tblUserPermissions = dataSet.Tables["EXSYS_User_Permissions"];
						}
					}
				}
			}
			catch (ThreadAbortException ex)
			{
				throw ex;
			}
			catch (Exception ex2)
			{
				XtraMessageBox.Show(ex2.Message, "Error");
			}
		}

		/// <summary>
		/// Adds a language entry of Type -5 with the next DisplayID (1 when none exist), then
		/// copies every language-0 row of each CALLEDOR_ or EXWEB_ table that has a LanguageID or
		/// LanguageID2 column into the new language.
		/// </summary>
		public bool AddNewLanguage(string languageName = "New Language")
		{
			try
			{
				DataTable tables;
				DataTable columns;
				using (SqlConnection sqlConnection = GetSQLConnection())
				{
					if (sqlConnection.State == ConnectionState.Closed)
					{
						sqlConnection.Open();
					}
					using (SqlCommand sqlCommand = GetSQLCommand())
					{
						sqlCommand.CommandText = "SELECT name FROM sys.tables";
						sqlCommand.Connection = sqlConnection;
						DataSet dataSet = new DataSet();
						using (SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand))
						{
							sqlDataAdapter.Fill(dataSet);
						}
						tables = dataSet.Tables[0];
						sqlCommand.CommandText = "SELECT TABLE_NAME, COLUMN_NAME FROM INFORMATION_SCHEMA.COLUMNS";
						sqlCommand.Connection = sqlConnection;
						dataSet = new DataSet();
						using (SqlDataAdapter sqlDataAdapter2 = new SqlDataAdapter(sqlCommand))
						{
							sqlDataAdapter2.Fill(dataSet);
						}
						columns = dataSet.Tables[0];
					}
				}
				// ISNULL turns the MAX over no rows into 0, so the first added language gets
				// DisplayID 1.
				object scalar = GetScalar("SELECT ISNULL(MAX(DISPLAYID), 0) + 1 FROM CALLEDOR_Setup_DualID_Component WHERE [Type] = -5");
				ExecuteSQL("INSERT INTO CALLEDOR_Setup_DualID_Component (Type, LanguageID2, DisplayID, Description, IsActive, ExtDescription, CMAccountNo) VALUES (-5, 0, " + scalar?.ToString() + ", @LanguageName, 1, @LanguageName, " + CMAccountNo + ")", new SqlParameter[1] { new SqlParameter("@LanguageName", languageName ?? string.Empty) });
				columns.AsEnumerable().Where((DataRow column) => column.Field<string>("COLUMN_NAME").ToLower() == "languageid" || column.Field<string>("COLUMN_NAME").ToLower() == "languageid2").ToList()
					.ForEach(delegate(DataRow column)
					{
						string strTableName = column.Field<string>("TABLE_NAME").Replace("'", "''");
						string strColumnName = column.Field<string>("COLUMN_NAME").Replace("'", "''");
						// The sys.tables check drops views, which INFORMATION_SCHEMA.COLUMNS also
						// lists; a table with both language columns is processed once for each
						// column.
						if (tables.AsEnumerable().Where((DataRow t) => t.Field<string>("name") == column.Field<string>("TABLE_NAME")).Count() > 0 && (strTableName.StartsWith("CALLEDOR_") || strTableName.StartsWith("EXWEB_")))
						{
							string strQuery = "select @query = 'select ' + @cols + ' INTO #TMP from [" + strTableName + "] where " + strColumnName + " = 0 UPDATE #TMP SET " + strColumnName + " = " + scalar?.ToString() + " INSERT INTO [" + strTableName + "](' + @cols + ') SELECT * FROM #TMP DROP TABLE #TMP'";
							if (strTableName.Contains("Setup_DualID_Component"))
							{
								// For the DualID table only rows with Type of 0 or more are
								// copied, so the Type -5 language entries themselves are not
								// duplicated.
								strQuery = "select @query = 'select ' + @cols + ' INTO #TMP from [" + strTableName + "] where " + strColumnName + " = 0 and [Type] >= 0 UPDATE #TMP SET " + strColumnName + " = " + scalar?.ToString() + " INSERT INTO [" + strTableName + "](' + @cols + ') SELECT * FROM #TMP DROP TABLE #TMP'";
							}
							// Builds the column list from sys.columns without RowID, DateCreated,
							// DateModified and UserID: rows "], [a" and "], [b" join to "], [a],
							// [b", STUFF drops the first two characters and the closing ']' gives
							// " [a], [b]". ExecuteSQL reports its own failures, so the loop
							// continues and the method still returns true.
							ExecuteSQL("declare @cols varchar(max), @query varchar(max)" + "SELECT  @cols = STUFF    (        (" + "             SELECT DISTINCT '], [' + name" + "            FROM sys.columns" + "            where object_id = (" + "                select top 1 object_id from sys.objects" + "                where name = '" + strTableName + "'" + "            )" + "            and name not in ('RowID', 'DateCreated', 'DateModified', 'UserID')" + "            FOR XML PATH('')" + "        ), 1, 2, ''" + "    ) + ']' " + strQuery + " exec (@query)");
						}
					});
				return true;
			}
			catch (Exception ex)
			{
				XtraMessageBox.Show(ex.Message, "Error");
				return false;
			}
		}

		/// <summary>
		/// A new dictionary is built on every read with the current field values, and the two date
		/// entries take DateTime.Now at that moment; the setter discards whatever it is given.
		/// </summary>
		public IDictionary<string, object> SystemVariables
		{
			get
			{
				return new Dictionary<string, object>
				{
					{ "@UserID", intUserID },
					{ "@UserRowID", intUserID },
					{ "@LanguageID", intLanguageID },
					{ "@CustomerID", customerID },
					{ "@ClientID", ClientID },
					{ "@CaseID", intCaseID },
					{ "@ServiceID", intServiceID },
					{ "@AccountID", AccountNo },
					{ "@AccountNo", AccountNo },
					{ "@CMAccountID", CMAccountNo },
					{ "@CMAccountNo", CMAccountNo },
					{ "@EquipmentID", equipmentID },
					{ "@#LinkedListInputID", -1 },
					{ "@UserDisplayName", UserDisplayName },
					{ "@DateCreated", DateTime.Now },
					{ "@DateModified", DateTime.Now }
				};
			}
			set
			{
			}
		}

		/// <summary>
		/// Starts with one empty entry, followed by the variable names in dictionary order.
		/// </summary>
		public List<string> GetSystemVariablesList()
		{
			List<string> list = new List<string>();
			list.Add(string.Empty);
			list.AddRange(SystemVariables.Keys);
			return list;
		}

		public string ReplaceSystemVarsInString(string str)
		{
			if (str.Contains("@LanguageID2"))
			{
				str = str.Replace("@LanguageID2", LanguageID.ToString());
			}
			SystemVariables.ToList().ForEach(delegate(KeyValuePair<string, object> var)
			{
				try
				{
					// Only tokens preceded by a space are replaced, as quoted text with
					// apostrophes doubled: "UserID = @UserID" with user 7 becomes "UserID = '7' ".
					// A token after "(" or "=" with no space stays as it is, and a null value is
					// skipped by the catch.
					str = str.Replace(" " + var.Key, " '" + var.Value.ToString().Replace("'", "''") + "' ");
					str = str.Replace(" " + var.Key + ",", " '" + var.Value.ToString().Replace("'", "''") + "',");
				}
				catch
				{
				}
			});
			// Catches the remaining occurrences of this token that were not preceded by a space
			// and writes them unquoted.
			str = str.Replace("@#LinkedListInputID", "-1");
			return str;
		}

		public string GetSystemVarValue(string str)
		{
			string value = string.Empty;
			SystemVariables.ToList().ForEach(delegate(KeyValuePair<string, object> var)
			{
				try
				{
					if (var.Key.ToLower() == str.ToLower())
					{
						value = var.Value.ToString().Replace("'", "''");
					}
				}
				catch
				{
				}
			});
			if (!(value == string.Empty))
			{
				return value;
			}
			return str;
		}

		/// <summary>
		/// Third key set; blank input returns empty, and text must come from FamilySpeakPDFEncrypt
		/// to decrypt.
		/// </summary>
		public string FamilySpeakPDFDecrypt(string INText)
		{
			if (INText.Trim() == string.Empty)
			{
				return string.Empty;
			}
			string strInitVector = "IV_PLACEHOLDER_C";
			string strSalt = "SALT_PLACEHOLDER_B";
			byte[] initVectorBytes = Encoding.ASCII.GetBytes(strInitVector);
			byte[] saltBytes = Encoding.ASCII.GetBytes(strSalt);
			string strPasswordPhrase = "KEY_PLACEHOLDER_C";
			byte[] cipherTextBytes = Convert.FromBase64String(INText);
			byte[] keyBytes = new PasswordDeriveBytes(strPasswordPhrase, saltBytes, "SHA1", 2).GetBytes(256 / 8);
			ICryptoTransform transform = new RijndaelManaged
			{
				Mode = CipherMode.CBC
			}.CreateDecryptor(keyBytes, initVectorBytes);
			MemoryStream stream = new MemoryStream(cipherTextBytes);
			CryptoStream cryptoStream = new CryptoStream(stream, transform, CryptoStreamMode.Read);
			byte[] plainTextBytes = new byte[cipherTextBytes.Length];
			int decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
			stream.Close();
			cryptoStream.Close();
			return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
		}

		/// <summary>
		/// Encrypt counterpart of FamilySpeakPDFDecrypt, using the same phrase, salt and vector.
		/// </summary>
		public string FamilySpeakPDFEncrypt(string INText)
		{
			string strInitVector = "IV_PLACEHOLDER_C";
			string strSalt = "SALT_PLACEHOLDER_B";
			byte[] initVectorBytes = Encoding.ASCII.GetBytes(strInitVector);
			byte[] saltBytes = Encoding.ASCII.GetBytes(strSalt);
			string strPasswordPhrase = "KEY_PLACEHOLDER_C";
			byte[] plainTextBytes = Encoding.UTF8.GetBytes(INText);
			byte[] keyBytes = new PasswordDeriveBytes(strPasswordPhrase, saltBytes, "SHA1", 2).GetBytes(256 / 8);
			ICryptoTransform transform = new RijndaelManaged
			{
				Mode = CipherMode.CBC
			}.CreateEncryptor(keyBytes, initVectorBytes);
			MemoryStream memoryStream = new MemoryStream();
			CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write);
			cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
			cryptoStream.FlushFinalBlock();
			byte[] cipherTextBytes = memoryStream.ToArray();
			memoryStream.Close();
			cryptoStream.Close();
			return Convert.ToBase64String(cipherTextBytes);
		}
	}
}
