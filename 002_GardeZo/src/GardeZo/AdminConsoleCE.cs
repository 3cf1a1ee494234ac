/*
 * Extends ControlEnvironment with database helpers for the admin console: connection strings built
 * from the inherited server, login and timeout settings, DevExpress combos filled from setup
 * tables, single-value and count reads, and due dates from a server function. Each query helper
 * opens its own connection from GetSQLConnection and disposes it before returning. On failure it
 * shows an XtraMessageBox and returns a fallback value instead of throwing. Service, customer and
 * client names load lazily into the base properties while they are empty. A second database, named
 * by the ExternalDB system setting, is reached through one connection cached in scExternal and
 * shared by the external helpers.
 */
using DevExpress.XtraEditors;
using System;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

namespace GardeZo
{
    public class AdminConsoleCE : ControlEnvironment
    {

        /// <summary>
        /// Cached external connection. GetExternalSQLConnection stores into it and
        /// GetExternalSQLCommand reuses it, so both see the same object until it is replaced.
        /// </summary>
        SqlConnection scExternal;


        int intCanImpersonateRoleID = 7;
        //Secure Payment Uplift - Start
        string strImpersonating = "";
        //Secure Payment Uplift - End

        private string strToDoAPBillSelected = "";
        private string strToDoARBillSelected = "";
        private string strToDoReportSelected = "";

        /// <summary>
        /// Sets the inherited options for this console: not Azure, the "BAM_" table prefix that
        /// matches the table names written into the queries below, and PermissionsDisabled.
        /// </summary>
        public AdminConsoleCE()
        {
            this.IsAzure = false;
            this.DatabaseTablePrefix = "BAM_";
            PermissionsDisabled = true;
        }

        public string ToDoAPBillSelected
        {
            get
            {
                return strToDoAPBillSelected;
            }
            set
            {
                strToDoAPBillSelected = value;
            }
        }

        public string ToDoARBillSelected
        {
            get
            {
                return strToDoARBillSelected;
            }
            set
            {
                strToDoARBillSelected = value;
            }
        }

        public string ToDoReportSelected
        {
            get
            {
                return strToDoReportSelected;
            }
            set
            {
                strToDoReportSelected = value;
            }
        }

        public int CanImpersonateRoleID
        {
            get { return intCanImpersonateRoleID; }
            set { intCanImpersonateRoleID = value; }
        }
        //Secure Payment Uplift - Start
        public string Impersonating
        {
            get { return strImpersonating; }
            set { strImpersonating = value; }
        }

        /// <summary>
        /// An empty base value means not yet loaded. The getter then queries the service header for
        /// ServiceID in the current LanguageID, but only when both ServiceID and CaseID are above
        /// -1. Any failure stores "", so the next read tries again instead of caching the failure.
        /// </summary>
        public string ServiceName
        {
            get
            {
                if (base.ServiceName == String.Empty)
                {
                    if (ServiceID > -1 && CaseID > -1)
                    {
                        try
                        {
                            base.ServiceName = GetScalar("select top 1 [Description] from BAM_Setup_Service_HDR where HDRDisplayID = " + ServiceID.ToString() + " and LanguageID2 = " + LanguageID.ToString()).ToString();
                        }
                        catch { base.ServiceName = ""; }
                    }
                    else
                    { base.ServiceName = ""; }
                }
                return base.ServiceName;
            }
            set
            {
                base.ServiceName = value;
            }
        }

        /// <summary>
        /// On the first read while empty, follows the case's CustomerID to the company name. With
        /// no case (CaseID -1) or a failed lookup the name stays "", and a later read queries
        /// again.
        /// </summary>
        public string CustomerName
        {
            get
            {
                if (base.CustomerName == String.Empty)
                {
                    if (CaseID > -1)
                    {
                        try
                        {
                            base.CustomerName = GetScalar("select top 1 CompanyName from BAM_GEntity_Company_MSTR where RowID = (select CustomerID from BAM_Case_MSTR where CaseID = " + CaseID.ToString() + ")").ToString();
                        }
                        catch { base.CustomerName = ""; }
                    }
                    else
                    { base.CustomerName = ""; }
                }
                return base.CustomerName;
            }
            set
            {
                base.CustomerName = value;
            }
        }

        /// <summary>
        /// Same lazy pattern as CustomerName, but it follows the case's ClientID to the
        /// individual's DisplayName.
        /// </summary>
        public string ClientName
        {
            get
            {
                if (base.ClientName == String.Empty)
                {
                    if (CaseID > -1)
                    {
                        try
                        {
                            base.ClientName = GetScalar("select top 1 DisplayName from BAM_GEntity_Individual_MSTR where RowID = (select ClientID from BAM_Case_MSTR where CaseID = " + CaseID.ToString() + ")").ToString();
                        }
                        catch { base.ClientName = ""; }
                    }
                    else
                    { base.ClientName = ""; }
                }
                return base.ClientName;
            }
            set
            {
                base.ClientName = value;
            }
        }
        //Secure Payment Uplift - End

        public string ConnString
        {
            // Builds the main connection string from the inherited ServerName, DatabaseName and
            // timeout. With SQL Server login, SqlConnectionStringBuilder formats the user and
            // password so characters such as ';' are quoted instead of breaking the string;
            // otherwise Windows integrated security is used. Example: server S, database D,
            // Windows login and timeout 30 give "Data Source=S;Initial Catalog=D;integrated
            // security=SSPI;persist security info=False;Trusted_Connection=Yes;Connect
            // Timeout=30".
            get
            {
                string strConn = "Data Source=" + ServerName + ";Initial Catalog=" + DatabaseName;

                if (LoginAuthenticationType == ControlEnvironment.AuthenticationType.SQLServer)
                    strConn = strConn + ";" + new SqlConnectionStringBuilder { UserID = UserName, Password = Password }.ConnectionString;
                else
                    strConn += ";integrated security=SSPI;persist security info=False;Trusted_Connection=Yes";

                strConn = strConn + ";Connect Timeout=" + ConnectionTimeOut.ToString();

                return strConn;
            }
        }

        /// <summary>
        /// Fills a checked combo with the active BAM_Setup_DualID_Component rows of the given Type
        /// and language, ordered by DisplayID. Each row becomes one ComboInfo that displays through
        /// ReturnStringType. Errors close the connection and show a message box; they are not
        /// rethrown.
        /// </summary>
        public void LoadDataInChekedComboBox(DevExpress.XtraEditors.CheckedComboBoxEdit cb, int Type, int LanguageID2, int ReturnStringType)
        {
            SqlConnection sqlConn = null;
            try
            {
                SqlCommand cmd;

                sqlConn = GetSQLConnection();
                sqlConn.Open();

                cmd = sqlConn.CreateCommand();

                cmd.CommandText = "select * from BAM_Setup_DualID_Component where Type = @Type AND LanguageID2=@LanguageID2 AND isActive=1 ORDER BY DisplayID";
                SqlParameter sqlParam = new SqlParameter("@Type", Type);
                cmd.Parameters.Add(sqlParam);
                sqlParam = new SqlParameter("@LanguageID2", LanguageID2);
                cmd.Parameters.Add(sqlParam);


                SqlDataReader reader = cmd.ExecuteReader();
                // Items are cleared only after the query has run, so a failed query leaves the
                // previous list in place.
                cb.Properties.Items.Clear();


                while (reader.Read())
                {

                    string strDescription;
                    // NULL descriptions become empty strings, so ComboInfo.ToString never returns
                    // null. RowID and DisplayID are cast directly and must be non-null int
                    // columns.
                    if (reader["Description"] == DBNull.Value)
                        strDescription = "";
                    else
                        strDescription = (string)reader["Description"];

                    string strDescriptionExt;
                    if (reader["ExtDescription"] == DBNull.Value)
                        strDescriptionExt = "";
                    else
                        strDescriptionExt = (string)reader["ExtDescription"];


                    cb.Properties.Items.Add(new ComboInfo(strDescription, strDescriptionExt, (int)reader["RowID"], (int)reader["DisplayID"], ReturnStringType));
                }
                reader.Close();
                sqlConn.Close();
            }
            catch (Exception ex)
            {
                if (sqlConn != null)
                    sqlConn.Close();
                DevExpress.XtraEditors.XtraMessageBox.Show(ex.Message, "Error");

            }

        }

        /// <summary>
        /// Same query and row mapping as LoadDataInChekedComboBox, for a single-selection
        /// ComboBoxEdit.
        /// </summary>
        public void LoadDataInCombo(DevExpress.XtraEditors.ComboBoxEdit cb, int Type, int LanguageID2, int ReturnStringType)
        {
            SqlConnection sqlConn = null;
            try
            {
                SqlCommand cmd;

                sqlConn = GetSQLConnection();
                sqlConn.Open();

                cmd = sqlConn.CreateCommand();

                cmd.CommandText = "select * from BAM_Setup_DualID_Component where Type = @Type AND LanguageID2=@LanguageID2 AND isActive=1 ORDER BY DisplayID";
                SqlParameter sqlParam = new SqlParameter("@Type", Type);
                cmd.Parameters.Add(sqlParam);
                sqlParam = new SqlParameter("@LanguageID2", LanguageID2);
                cmd.Parameters.Add(sqlParam);


                SqlDataReader reader = cmd.ExecuteReader();
                cb.Properties.Items.Clear();


                while (reader.Read())
                {

                    string strDescription;
                    if (reader["Description"] == DBNull.Value)
                        strDescription = "";
                    else
                        strDescription = (string)reader["Description"];

                    string strDescriptionExt;
                    if (reader["ExtDescription"] == DBNull.Value)
                        strDescriptionExt = "";
                    else
                        strDescriptionExt = (string)reader["ExtDescription"];


                    cb.Properties.Items.Add(new ComboInfo(strDescription, strDescriptionExt, (int)reader["RowID"], (int)reader["DisplayID"], ReturnStringType));
                }
                reader.Close();
                sqlConn.Close();
            }
            catch (Exception ex)
            {
                if (sqlConn != null)
                    sqlConn.Close();
                DevExpress.XtraEditors.XtraMessageBox.Show(ex.Message, "Error");

            }
        }

        /// <summary>
        /// Loads the active TripleID header rows of one Type and language. It passes the
        /// column-mapping LoadDataInCombo overload the names for description, extended description,
        /// row ID and display ID, with HDRDisplayID serving as the display ID.
        /// </summary>
        public void LoadDataInComboTriple(DevExpress.XtraEditors.ComboBoxEdit cb, int Type, int LanguageID2, int ReturnStringType)
        {
            LoadDataInCombo(cb, "select RowID, HDRDisplayID, Description, ExtDescription from BAM_Setup_TripleID_HDR where Type = " + Type.ToString() + " and IsActive = 1 and LanguageID2=" + LanguageID2.ToString(), "Description", "ExtDescription", "RowID", "HDRDisplayID", LanguageID2, ReturnStringType);
        }

        /// <summary>
        /// Loads the detail rows under one header: the same Type and language, further filtered by
        /// HDRDisplayID, with the details' own DisplayID as the display ID.
        /// </summary>
        public void LoadDataInComboTriple(DevExpress.XtraEditors.ComboBoxEdit cb, int Type, int HDRDisplayID, int LanguageID2, int ReturnStringType)
        {
            LoadDataInCombo(cb, "select RowID, DisplayID, Description, ExtDescription from BAM_Setup_TripleID_Details where Type = " + Type.ToString() + " and IsActive = 1 and HDRDisplayID=" + HDRDisplayID.ToString() + " and LanguageID2=" + LanguageID2.ToString(), "Description", "ExtDescription", "RowID", "DisplayID", LanguageID2, ReturnStringType);
        }

        /// <summary>
        /// Reads the Value of the named row in BAM_Setup_System. ExecuteScalar gives null when no
        /// row matches, and that null is returned. Any exception, including a non-string value
        /// failing the cast, shows a message and returns string.Empty. A null name is sent as an
        /// empty string.
        /// </summary>
        public string GetBAMSystemParameter(string ParameterName)
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;
            try
            {
                conn = GetSQLConnection();
                conn.Open();
                cmd = GetSQLCommand();
                cmd.Connection = conn;

                cmd.CommandText = "select top 1 Value from BAM_Setup_System where Name = @Name";
                cmd.Parameters.Add(new SqlParameter("@Name", ParameterName ?? string.Empty));

                string strValue = (string)cmd.ExecuteScalar();

                if (cmd != null)
                    cmd.Dispose();

                if (conn != null)
                    conn.Dispose();

                return strValue;
            }
            catch (Exception ex)
            {
                if (cmd != null)
                    cmd.Dispose();

                if (conn != null)
                    conn.Dispose();

                DevExpress.XtraEditors.XtraMessageBox.Show(ex.Message, "Error");

                return string.Empty;
            }
        }

        /// <summary>
        /// Relies on the null versus empty split above: a missing setting returns DefaultValue, but
        /// a failed read returns string.Empty. Example: key "ExternalDB" with no row returns
        /// DefaultValue, while a lost connection returns "".
        /// </summary>
        public string GetSetupSystemValue(string Key, string DefaultValue)
        {
            string strConfigValue = GetBAMSystemParameter(Key);

            if (strConfigValue == null)
                return DefaultValue;
            else
                return strConfigValue;
        }

        /// <summary>
        /// Executes the given SQL text as is and returns the first column of the first row as a
        /// string. It returns null when there are no rows. It returns string.Empty after any error,
        /// including a non-string column such as an int failing the cast.
        /// </summary>
        public string GetBAMSingleValueFromDB(string SQLQury)
        {
            SqlConnection conn = null; ;
            SqlCommand cmd = null;;
            try
            {
                conn = GetSQLConnection();
                conn.Open();

                cmd = GetSQLCommand();
                cmd.Connection = conn;
                cmd.CommandText = SQLQury;

                string strValue = (string)cmd.ExecuteScalar();

                if (cmd != null)
                    cmd.Dispose();

                if (conn != null)
                    conn.Dispose();

                return strValue;
            }
            catch (Exception ex)
            {
                if (cmd != null)
                    cmd.Dispose();

                if (conn != null)
                    conn.Dispose();

                DevExpress.XtraEditors.XtraMessageBox.Show(ex.Message, "Error");

                return string.Empty;
            }
        }
        /// <summary>
        /// Returns the first cell as an int, or -1 after any error. A value that is not a boxed
        /// int, such as a bigint from COUNT_BIG, a NULL, or an empty result, fails the cast and
        /// also gives -1.
        /// </summary>
        public int GetBAMCountFromDB(string SQLQury)
        {
            SqlConnection conn = null; ;
            SqlCommand cmd = null; ;
            try
            {
                conn = GetSQLConnection();
                conn.Open();

                cmd = GetSQLCommand();
                cmd.Connection = conn;
                cmd.CommandText = SQLQury;

                int intCount = (int)cmd.ExecuteScalar();

                if (cmd != null)
                    cmd.Dispose();

                if (conn != null)
                    conn.Dispose();

                return intCount;
            }
            catch (Exception ex)
            {
                if (cmd != null)
                    cmd.Dispose();

                if (conn != null)
                    conn.Dispose();

                DevExpress.XtraEditors.XtraMessageBox.Show(ex.Message, "Error");

                return -1;
            }
        }

        /// <summary>
        /// DBType chooses the conversion. With 1 or 2, Convert.ToString turns numbers and dates
        /// into text and null or DBNull into "". With 0 or any other value the result is cast
        /// directly, which needs a string column and gives null when there is no row. Errors show a
        /// message and return string.Empty.
        /// </summary>
        public string GetBAMSingleValueFromDB(string SQLQury, int DBType)
        {
            string strValue = "";

            SqlConnection conn = null;
            SqlCommand cmd = null;
            try
            {
                conn = GetSQLConnection();
                conn.Open();

                cmd = GetSQLCommand();
                cmd.Connection = conn;
                cmd.CommandText = SQLQury;

                switch (DBType)
                {
                    case 0:
                        strValue = (string)cmd.ExecuteScalar();
                        break;
                    case 1:
                        strValue = Convert.ToString(cmd.ExecuteScalar());
                        break;
                    case 2:
                        strValue = Convert.ToString(cmd.ExecuteScalar());
                        break;
                    default:
                        strValue = (string)cmd.ExecuteScalar();
                        break;
                }

                if (cmd != null)
                    cmd.Dispose();

                if (conn != null)
                    conn.Dispose();

                return strValue;
            }
            catch (Exception ex)
            {
                if(cmd != null)
                    cmd.Dispose();

                if (conn != null)
                    conn.Dispose();

                DevExpress.XtraEditors.XtraMessageBox.Show(ex.Message, "Error");

                return string.Empty;
            }
        }

        /// <summary>
        /// Fills CaseNoteID and ServiceNoteID from the case row and the case-service row of the
        /// current CaseID and ServiceID. Each lookup has its own catch: a missing row, NULL or
        /// non-int note sets only that ID to -1, and the other lookup still runs. Errors outside
        /// the two lookups reach the outer handler and show a message.
        /// </summary>
        public void GetNotes() 
        {
            if (CaseID <= 0 || ServiceID < 0)
                ServiceNoteID = CaseNoteID = -1;


            SqlConnection conn = null; ;
            SqlCommand cmd = null; ;

            try
            {
                conn = GetSQLConnection();
                conn.Open();

                cmd = GetSQLCommand();
                cmd.Connection = conn;

                cmd.CommandText = string.Format("select NoteID FROM BAM_Case_MSTR WHERE CaseID=" + CaseID.ToString());
                try
                {
                    CaseNoteID = (int)cmd.ExecuteScalar();
                }
                catch { CaseNoteID = -1; }

                cmd.CommandText = string.Format("select NoteID FROM BAM_Case_Service WHERE CaseID=" + CaseID.ToString() + " and ServiceID = " + ServiceID.ToString());
                try
                {
                    ServiceNoteID = (int)cmd.ExecuteScalar();
                }
                catch { ServiceNoteID = -1; }

                if (cmd != null)
                    cmd.Dispose();

                if (conn != null)
                    conn.Dispose();
            }
            catch (Exception ex)
            {
                if (cmd != null)
                    cmd.Dispose();

                if (conn != null)
                    conn.Dispose();

                DevExpress.XtraEditors.XtraMessageBox.Show(ex.Message, "Error");
            }
        }

        /// <summary>
        /// Passes its five arguments to the database function DueDate and returns the result. When
        /// opening the connection or the call fails, it shows a message box and returns StartDate
        /// unchanged.
        /// </summary>
        public DateTime BAMDueDate(DateTime StartDate, int CountryID, int ProvinceID, int NoDays, int Type)
        {
            DateTime dueDate = StartDate;

            SqlConnection conn = GetSQLConnection();
            SqlCommand dCmd = GetSQLCommand();

            try
            {
                conn.Open();
                dCmd.CommandText = "SELECT DueDate(@StartDate, @CountryID, @ProvinceID, @NoDays, @Type) as DT";
                // The inner catch takes parameter and query errors so that conn.Close below still
                // runs. Only a failed Open reaches the outer catch.
                try
                {
                    dCmd.Parameters.Add(new SqlParameter("StartDate", StartDate));
                    dCmd.Parameters.Add(new SqlParameter("CountryID", CountryID));
                    dCmd.Parameters.Add(new SqlParameter("ProvinceID", ProvinceID));
                    dCmd.Parameters.Add(new SqlParameter("NoDays", NoDays));
                    dCmd.Parameters.Add(new SqlParameter("Type", Type));

                    dueDate = (DateTime)dCmd.ExecuteScalar();
                }
                catch (Exception ex) { DevExpress.XtraEditors.XtraMessageBox.Show("Error in DueDate: " + ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop); }

                conn.Close();
            }
            catch (Exception ex)
            {
                DevExpress.XtraEditors.XtraMessageBox.Show("Error in DueDate: " + ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
            }

            return dueDate;
        }

        /// <summary>
        /// Reverses EncryptBamWeb: Base64 decoding, then Rijndael in CBC mode with a key derived
        /// from the fixed passphrase and salt. The constants here must stay identical to
        /// EncryptBamWeb's, or decryption fails or yields garbage. Input that is not valid Base64
        /// throws FormatException to the caller, since nothing here catches it.
        /// </summary>
        public string DecryptBamWeb(string INText)
        {
            string strInitVector = "IV_PLACEHOLDER16";
            string strSalt = "SALT_PLACEHOLDER";

            string strPasswordPhrase = "PASSPHRASE_PLACEHOLDER";
            string strHashName = "SHA1";
            int iterations = 2;
            int keySize = 256;

            // The IV string's ASCII bytes must make exactly one block, 16 bytes at
            // RijndaelManaged's default 128-bit block size, or CreateDecryptor throws.
            byte[] initVectorBytes = Encoding.ASCII.GetBytes(strInitVector);
            byte[] saltBytes = Encoding.ASCII.GetBytes(strSalt);

            byte[] cipherTextBytes = Convert.FromBase64String(INText);

            PasswordDeriveBytes password = new PasswordDeriveBytes(strPasswordPhrase, saltBytes, strHashName, iterations);

            // PasswordDeriveBytes uses SHA1 with 2 iterations. GetBytes(256 / 8) takes 32 bytes,
            // giving a 256-bit key.
            byte[] keyBytes = password.GetBytes(keySize / 8);

            RijndaelManaged symmetricKey = new RijndaelManaged();
            symmetricKey.Mode = CipherMode.CBC;


            ICryptoTransform decryptor = symmetricKey.CreateDecryptor(keyBytes, initVectorBytes);

            MemoryStream memoryStreamDec = new MemoryStream(cipherTextBytes);

            CryptoStream cryptoStream = new CryptoStream(memoryStreamDec, decryptor, CryptoStreamMode.Read);

            // Once padding is removed, the plaintext is never longer than the ciphertext, so a
            // buffer of cipherTextBytes.Length is enough. decryptedByteCount then bounds the UTF-8
            // decoding so unused trailing zero bytes are left out.
            byte[] plainTextBytes = new byte[cipherTextBytes.Length];

            //Read from the stream
            int decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);

            memoryStreamDec.Close();
            cryptoStream.Close();

            string strValue = Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);

            return strValue;
        }

        /// <summary>
        /// Encrypts UTF-8 text with the same passphrase, salt, IV and key derivation as
        /// DecryptBamWeb and returns Base64, so its output decrypts through DecryptBamWeb.
        /// </summary>
        public string EncryptBamWeb(string INText)
        {
            string strInitVector = "IV_PLACEHOLDER16";
            string strSalt = "SALT_PLACEHOLDER";

            string strPasswordPhrase = "PASSPHRASE_PLACEHOLDER";
            string strHashName = "SHA1";
            int iterations = 2;
            int keySize = 256;


            byte[] initVectorBytes = Encoding.ASCII.GetBytes(strInitVector);
            byte[] saltBytes = Encoding.ASCII.GetBytes(strSalt);

            byte[] plainTextBytes = Encoding.UTF8.GetBytes(INText);

            PasswordDeriveBytes password = new PasswordDeriveBytes(strPasswordPhrase, saltBytes, strHashName, iterations);
            byte[] keyBytes = password.GetBytes(keySize / 8);

            RijndaelManaged symmetricKey = new RijndaelManaged();
            symmetricKey.Mode = CipherMode.CBC;

            ICryptoTransform encryptor = symmetricKey.CreateEncryptor(keyBytes, initVectorBytes);

            MemoryStream memoryStream = new MemoryStream();


            CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);

            cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
            // FlushFinalBlock writes the padded last block; calling memoryStream.ToArray before it
            // would drop the final bytes.
            cryptoStream.FlushFinalBlock();

            byte[] cipherTextBytes = memoryStream.ToArray();
            memoryStream.Close();
            cryptoStream.Close();

            return Convert.ToBase64String(cipherTextBytes);
        }

        //External DB - Start
        public string ExternalConnString
        {
            // Same construction as ConnString, but the catalog is the ExternalDB value from
            // BAM_Setup_System, read from the database through GetSetupSystemValue on every
            // access.
            get
            {
                string strConn = "Data Source=" + ServerName + ";Initial Catalog=" + GetSetupSystemValue("ExternalDB", "");

                if (LoginAuthenticationType == ControlEnvironment.AuthenticationType.SQLServer)
                    strConn = strConn + ";" + new SqlConnectionStringBuilder { UserID = UserName, Password = Password }.ConnectionString;
                else
                    strConn += ";integrated security=SSPI;persist security info=False;Trusted_Connection=Yes";

                strConn = strConn + ";Connect Timeout=" + ConnectionTimeOut.ToString();
                return strConn;
            }
        }

        /// <summary>
        /// Creates or reuses the external connection without opening it. The defaults (true, true)
        /// always build a new connection and store it in scExternal. (false, true) reuses the
        /// stored one if there is one. (true, false) returns a fresh connection and leaves the
        /// stored one alone.
        /// </summary>
        public SqlConnection GetExternalSQLConnection(bool GetNewObject = true, bool SetInternalObject = true)
        {
            SqlConnection cn;

            if (GetNewObject || scExternal == null)
            { cn = new SqlConnection(ExternalConnString); }
            else
            { cn = scExternal; }

            if (SetInternalObject)
            { scExternal = cn; }

            return cn;
        }

        /// <summary>
        /// Returns a new command bound to scExternal, first creating and storing a new external
        /// connection when none is cached; the connection is not opened. SQL becomes CommandText
        /// only when non-empty, and a null SQL throws at the Length check.
        /// </summary>
        public SqlCommand GetExternalSQLCommand(string SQL = "")
        {
            SqlCommand cd = new SqlCommand();
            {
                if (scExternal != null)
                {
                    cd.Connection = scExternal;
                }
                else
                {
                    cd.Connection = GetExternalSQLConnection(true, true);
                }

                if (SQL.Length > 0)
                {
                    cd.CommandText = SQL;
                }

                return cd;
            }
        }
        //External DB - End
    }
}
