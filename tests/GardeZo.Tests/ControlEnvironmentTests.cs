/*
 * Exercises the ControlEnvironment and AdminConsoleCE settings objects through their public
 * members: cloning, connection-string building, the remote client ID, the reversible text ciphers,
 * system-variable substitution into SQL, the certificate thumbprint check, combo and grid helpers,
 * and spell-checker dictionary loading. Tests that reach the database run into the SqlClient error
 * about the Asynchronous Processing keyword, so they assert the fallback result and the message
 * text collected by Dialogs.Closing rather than real data. Grid tests build a DataTable-backed
 * grid nested in a named panel and form, because the saved layout file name is composed from those
 * parent names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraSpellChecker;
using Xunit;

namespace GardeZo.Tests
{
    public class ControlEnvironmentTests
    {
        /// <summary>
        /// Minimal BaseObject subclasses whose public list and dictionary fields let the clone test
        /// check that elements inside collections are copied rather than shared.
        /// </summary>
        class Item : BaseObject { public string Name; }
        class Holder : BaseObject { public System.Collections.ObjectModel.Collection<Item> Items = new System.Collections.ObjectModel.Collection<Item>(); public Dictionary<string, Item> Map = new Dictionary<string, Item>(); }

        [Fact]
        public void Clone_CopiesPublicFields_AsItComesAndWithClonedListItems()
        {
            // A new environment starts with a null ActiveSignature and IsAzure true, and Clone
            // keeps both defaults.
            ControlEnvironment fresh = new ControlEnvironment();
            ControlEnvironment copy = (ControlEnvironment)fresh.Clone();
            Assert.Null(copy.ActiveSignature);
            Assert.True(copy.IsAzure);

            fresh.IsAzure = false;
            fresh.DMFSAddress = "https://dmfs.local";
            fresh.ActiveSignature = new byte[] { 1, 2 };
            copy = (ControlEnvironment)fresh.Clone();
            Assert.False(copy.IsAzure);
            Assert.Equal("https://dmfs.local", copy.DMFSAddress);
            Assert.Equal(new byte[] { 1, 2 }, copy.ActiveSignature);
            // NotSame proves the byte array itself is duplicated, so writing into the copy's
            // signature cannot change the original's.
            Assert.NotSame(fresh.ActiveSignature, copy.ActiveSignature);

            Item first = new Item { Name = "first" };
            Holder holder = new Holder();
            holder.Items.Add(first);
            holder.Map["a"] = first;
            // The clone's Items and Map get new Item objects carrying the same Name, while the
            // source collections still hold the original object; the Items collection itself is
            // also a new instance.
            Holder clone = (Holder)holder.Clone();
            Assert.Equal("first", clone.Items[0].Name);
            Assert.NotSame(first, clone.Items[0]);
            Assert.Same(first, holder.Items[0]);
            Assert.NotSame(holder.Items, clone.Items);
            Assert.Equal("first", clone.Map["a"].Name);
            Assert.NotSame(first, clone.Map["a"]);
            Assert.Same(first, holder.Map["a"]);
        }

        [Fact]
        public void CloneProperties_CopiesEachPropertyIntoTheSameNamedOne()
        {
            ControlEnvironment from = new ControlEnvironment { UserName = "ana", DatabaseName = "Main", LanguageID = 1, RoleID = 4 };
            ControlEnvironment to = new ControlEnvironment();

            // CloneProperties is static and writes into an already built target, matching
            // properties by name; both string and int properties are checked.
            ControlEnvironment.CloneProperties(from, to);

            Assert.Equal("ana", to.UserName);
            Assert.Equal("Main", to.DatabaseName);
            Assert.Equal(1, to.LanguageID);
            Assert.Equal(4, to.RoleID);
        }

        [Fact]
        public void CaseNames_AreLookedUpAgainForANewCase()
        {
            // The later CaseID change makes the setter look CustomerName and ClientName up again,
            // so the values set in the initializer are overwritten.
            ControlEnvironment environment = new ControlEnvironment { CaseID = 4, CustomerName = "Acme", ClientName = "Ana" };

            // Here the lookup for the new case ends in the database error, which gives a blank name.
            environment.CaseID = 5;
            Assert.Equal("", environment.CustomerName);
            Assert.Equal("", environment.ClientName);
        }

        /// <summary>
        /// The Azure variant gives both servers a database.windows.net host name, so the tests can
        /// see which label of it ends up after the @ in the Azure User ID.
        /// </summary>
        static ControlEnvironment Environment(bool azure, ControlEnvironment.AuthenticationType login)
        {
            return new ControlEnvironment
            {
                IsAzure = azure, LoginAuthenticationType = login, ServerName = azure ? "srv.database.windows.net" : "srv", DatabaseName = "db", UserName = "u", Password = "p",
                ExternalServerName = azure ? "ext.database.windows.net" : "ext", ExternalDatabaseName = "edb", ExternalSecondaryDatabaseName = "edb2", ExternalUserName = "eu", ExternalPassword = "ep"
            };
        }

        [Fact]
        public void ConnectionStrings_FollowAzureAndLogin()
        {
            ControlEnvironment sql = Environment(false, ControlEnvironment.AuthenticationType.SQLServer);
            // SQL login: the main string uses "Connect Timeout=15", the external ones "Connection
            // Timeout= " with a space, 5 seconds for primary and secondary and 3 for the quick
            // one; the quick string takes the main login (u/p) rather than the external one
            // (eu/ep).
            Assert.Equal("Data Source=srv;Initial Catalog=db;User ID=u;Password=p;MultipleActiveResultSets=True;Asynchronous Processing=true;Connect Timeout=15", sql.ConnectionString);
            Assert.Equal("Data Source=ext;Initial Catalog=edb;User ID=eu;Password=ep;MultipleActiveResultSets=True;Asynchronous Processing=true;Connection Timeout= 5", sql.ExternalPrimaryConnectionString);
            Assert.Equal("Data Source=ext;Initial Catalog=edb2;User ID=eu;Password=ep;MultipleActiveResultSets=True;Asynchronous Processing=true;Connection Timeout= 5", sql.ExternalSecondaryConnectionString);
            Assert.Equal("Data Source=ext;Initial Catalog=edb;User ID=u;Password=p;MultipleActiveResultSets=True;Asynchronous Processing=true;Connection Timeout= 3", sql.ExternalConnectionStringQuick);
            // The five-argument overload passes the timeout straight through (7); the
            // four-argument call below gives integrated security and a 30-second timeout for the 0
            // passed, and its "x" argument does not appear in the result.
            Assert.Equal("Data Source=h;Initial Catalog=d;User ID=x;Password=y;MultipleActiveResultSets=True;Asynchronous Processing=true;Connection Timeout= 7", sql.GetExternalConnectionString("h", "d", "x", "y", 7));
            Assert.Equal("Data Source=h;Initial Catalog=d;integrated security=SSPI;persist security info=False;Trusted_Connection=Yes;MultipleActiveResultSets=True;Asynchronous Processing=true;Connection Timeout= 30", sql.GetExternalConnectionString("h", "d", "x", 0));

            ControlEnvironment windows = Environment(false, ControlEnvironment.AuthenticationType.Windows);
            // With IsExternalWindowsAutherntication set, the quick external primary string also
            // switches to SSPI instead of the external user and password.
            windows.IsExternalWindowsAutherntication = true;
            Assert.Equal("Data Source=srv;Initial Catalog=db;integrated security=SSPI;persist security info=False;Trusted_Connection=Yes;MultipleActiveResultSets=True;Asynchronous Processing=true;Connect Timeout=15", windows.ConnectionString);
            Assert.Equal("Data Source=ext;Initial Catalog=edb;integrated security=SSPI;persist security info=False;Trusted_Connection=Yes;MultipleActiveResultSets=True;Asynchronous Processing=true;Connection Timeout= 3", windows.ExternalPrimaryConnectionStringQuick);

            ControlEnvironment azure = Environment(true, ControlEnvironment.AuthenticationType.SQLServer);
            // Azure form: a tcp host on port 1433, Encrypt=True and a 30-second timeout, with the
            // User ID suffixed by @ and the first label of the server name (srv, ext); the
            // external Azure string reuses the main login u/p and ends with the timeout and a
            // trailing semicolon.
            Assert.Equal("Server=tcp:srv.database.windows.net,1433;Database=db;User ID=u@srv;Password=p;Trusted_Connection=False;Encrypt=True;Connection Timeout=30;MultipleActiveResultSets=True;Asynchronous Processing=true", azure.ConnectionString);
            Assert.Equal("Server=tcp:ext.database.windows.net,1433;Database=edb;User ID=u@ext;Password=p;Trusted_Connection=False;Encrypt=True;MultipleActiveResultSets=True;Asynchronous Processing=true;Connection Timeout=30;", azure.ExternalConnectionString);

            AdminConsoleCE console = new AdminConsoleCE { ServerName = "srv", DatabaseName = "db", UserName = "u", Password = "p" };
            // AdminConsoleCE builds a shorter string, without the MultipleActiveResultSets and
            // Asynchronous Processing keywords.
            Assert.Equal("Data Source=srv;Initial Catalog=db;User ID=u;Password=p;Connect Timeout=15", console.ConnString);

            // A semicolon in the login's user name or password stays inside its value.
            sql.UserName = console.UserName = "u;Data Source=other";
            sql.Password = console.Password = "p;Encrypt=False";
            // Parsing each string back with DbConnectionStringBuilder shows the values are quoted,
            // so the embedded semicolon and key=value text are not read as separate keywords.
            foreach (string text in new[] { sql.ConnectionString, sql.ExternalConnectionStringQuick, console.ConnString })
            {
                System.Data.Common.DbConnectionStringBuilder parsed = new System.Data.Common.DbConnectionStringBuilder { ConnectionString = text };
                Assert.Equal("u;Data Source=other", parsed["User ID"]);
                Assert.Equal("p;Encrypt=False", parsed["Password"]);
            }
            console.LoginAuthenticationType = ControlEnvironment.AuthenticationType.Windows;
            // Switching the console to Windows login drops User ID and Password in favour of the
            // SSPI keywords.
            Assert.Equal("Data Source=srv;Initial Catalog=db;integrated security=SSPI;persist security info=False;Trusted_Connection=Yes;Connect Timeout=15", console.ConnString);
        }

        [Fact]
        public void ClientID_SetsTheRemoteClientIdOnlyWithARemoteId()
        {
            // Without a RemoteID, setting ClientID leaves RemoteClientID at 0.
            ControlEnvironment environment = new ControlEnvironment { ClientID = 7 };
            Assert.Equal(0, environment.RemoteClientID);

            // "AB12" + "7": the digit characters' codes 49 + 50 + 55 = 154 give the check digit 4.
            environment.RemoteID = "AB12";
            environment.ClientID = 7;
            // RemoteClientID is the ClientID with the check digit appended: 7 followed by 4 gives
            // 74.
            Assert.Equal(74, environment.RemoteClientID);
        }

        [Fact]
        public void EncryptAndDecrypt_RoundTrip()
        {
            ControlEnvironment environment = new ControlEnvironment();
            AdminConsoleCE console = new AdminConsoleCE();
            const string text = "Secret čćž 123";

            // The optional salt must be the same on both sides; a different salt also yields a
            // different ciphertext for the same text.
            Assert.Equal(text, environment.DecryptCALLEDOR(environment.EncryptCALLEDOR(text)));
            Assert.Equal(text, environment.DecryptCALLEDOR(environment.EncryptCALLEDOR(text, "other salt"), "other salt"));
            Assert.NotEqual(environment.EncryptCALLEDOR(text), environment.EncryptCALLEDOR(text, "other salt"));
            // FamilySpeakPDF and BamWeb are separate cipher pairs, each checked only against its
            // own partner, and the accented characters survive every round trip.
            Assert.Equal(text, environment.FamilySpeakPDFDecrypt(environment.FamilySpeakPDFEncrypt(text)));
            Assert.Equal(text, console.DecryptBamWeb(console.EncryptBamWeb(text)));
            // Its initialisation vector is 14 bytes, not the cipher's 16.
            Assert.ThrowsAny<CryptographicException>(() => environment.KljucRastavi(text));
        }

        [Fact]
        public void Decrypt_OfBlankWrongOrForeignText()
        {
            ControlEnvironment environment = new ControlEnvironment();

            // Blank or empty input returns an empty string; non-Base64 text throws
            // FormatException, and text from the FamilySpeakPDF cipher fails inside
            // DecryptCALLEDOR with a CryptographicException.
            Assert.Equal("", environment.DecryptCALLEDOR("  "));
            Assert.Equal("", environment.FamilySpeakPDFDecrypt(""));
            Assert.Throws<FormatException>(() => environment.DecryptCALLEDOR("not base64!"));
            Assert.ThrowsAny<CryptographicException>(() => environment.DecryptCALLEDOR(environment.FamilySpeakPDFEncrypt("made with another key")));
        }

        [Fact]
        public void SystemVariables_ListReplaceAndLookUp()
        {
            ControlEnvironment environment = new ControlEnvironment { UserID = 5, LanguageID = 2, UserDisplayName = "O'Neil" };

            // The list starts with an empty entry ahead of the variable names.
            List<string> names = environment.GetSystemVariablesList();
            Assert.Equal("", names[0]);
            Assert.Contains("@CaseID", names);

            // String values are quoted with apostrophes doubled, @LanguageID2 becomes an unquoted
            // 2, unset @CaseID and @#LinkedListInputID both become '-1', and every replacement is
            // followed by a space, which explains the double spaces in the expected text.
            Assert.Equal("select * from T where U = '5'  and N = 'O''Neil'  and L = 2 and C in (1, '-1' ) and X = '-1' ",
                environment.ReplaceSystemVarsInString("select * from T where U = @UserID and N = @UserDisplayName and L = @LanguageID2 and C in (1, @CaseID) and X = @#LinkedListInputID"));
            // The lookup ignores the case of the name and returns the already escaped value; an
            // unknown name comes back unchanged.
            Assert.Equal("O''Neil", environment.GetSystemVarValue("@userdisplayname"));
            Assert.Equal("@Unknown", environment.GetSystemVarValue("@Unknown"));
        }

        /// <summary>
        /// Two Base64-encoded certificates: one presented as the server's, the other as a
        /// non-matching certificate.
        /// </summary>
        const string ServerCertificate = "MIIBijCCAS+gAwIBAgIUfDbv22rHtaVCqE864x5L3W83c0IwCgYIKoZIzj0EAwIwGTEXMBUGA1UEAwwOc2VydmVyLmV4YW1wbGUwIBcNMjYxMjE1MDAxMzU4WhgPMjEyNjExMjEwMDEzNThaMBkxFzAVBgNVBAMMDnNlcnZlci5leGFtcGxlMFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEmSPdirsxRsJ48hyrRmkY4YhBKy1ySijZj4gpSMzVOjW5ThcG7whvXOY4VH1ZwrhvigiAEsGUHAgFnuYSpcGbu6NTMFEwHQYDVR0OBBYEFL0uoe90+00p1c5JRPWhDWnkIcLCMB8GA1UdIwQYMBaAFL0uoe90+00p1c5JRPWhDWnkIcLCMA8GA1UdEwEB/wQFMAMBAf8wCgYIKoZIzj0EAwIDSQAwRgIhAPCgVTQC9jBjHJqfJy0KPfBQbaJMBGRASrL5Jtql/EXhAiEA+a0WoLbzgcbG8XLD5PN7dFMvWbXidX0mBb5KX7hagcE=";
        const string OtherCertificate = "MIIBiDCCAS2gAwIBAgIUNaO80duAtoKDj3heLV5R621a9AswCgYIKoZIzj0EAwIwGDEWMBQGA1UEAwwNb3RoZXIuZXhhbXBsZTAgFw0yNjEyMTUwMDEzNThaGA8yMTI2MTEyMTAwMTM1OFowGDEWMBQGA1UEAwwNb3RoZXIuZXhhbXBsZTBZMBMGByqGSM49AgEGCCqGSM49AwEHA0IABBENNEEYnOl91lWaPVM4tNcgVy80Hc5QRzUW6tFfSH7x9d/jo4e3Cfrd0qltPXG1vlTyWe0S5pxsE+tHs8VFVMmjUzBRMB0GA1UdDgQWBBQhXoKddZ6JLVpUXokdAht2DzCzFDAfBgNVHSMEGDAWgBQhXoKddZ6JLVpUXokdAht2DzCzFDAPBgNVHRMBAf8EBTADAQH/MAoGCCqGSM49BAMCA0kAMEYCIQDbf2hqxTgLCH97pGiKx5PiT6X1VmnSWo5iBtCISn7lEgIhAPJN16TaIWIlpIZ/Uw/Zlblm/cCbTHaup+/y34iAjEwb";

        /// <summary>
        /// DMFSThumbprint holds a SecureString, so the tests build one a character at a time.
        /// </summary>
        static SecureString Secure(string text)
        {
            SecureString secure = new SecureString();
            foreach (char c in text)
                secure.AppendChar(c);
            return secure;
        }

        [Fact]
        public void CertificateCheck_MatchesSubjectAndThumbprintReport()
        {
            ControlEnvironment environment = new ControlEnvironment();
            X509Certificate2 server = new X509Certificate2(Convert.FromBase64String(ServerCertificate));
            // getErrorReport2 hashes the lowercase thumbprint; getErrorReport must return the same
            // text wrapped in a SecureString, which is read back through a BSTR.
            string report = environment.getErrorReport2(server.Thumbprint.ToLower());

            // This is the well-known MD5 digest of "abc" in lowercase hex.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", environment.getErrorReport2("abc"));
            Assert.Equal(report, Marshal.PtrToStringBSTR(Marshal.SecureStringToBSTR(environment.getErrorReport(server.Thumbprint.ToLower()))));

            // The stored thumbprint report carries two characters before the MD5 text.
            environment.DMFSThumbprint = Secure("tp" + report);
            // Validation passes only when the presented certificate's thumbprint hashes to the
            // stored report; another certificate, or a report made from another thumbprint, fails
            // even with no SSL policy errors.
            Assert.True(environment.customXertificateValidation(null, server, null, SslPolicyErrors.None));
            Assert.False(environment.customXertificateValidation(null, new X509Certificate2(Convert.FromBase64String(OtherCertificate)), null, SslPolicyErrors.None));
            environment.DMFSThumbprint = Secure("tp" + environment.getErrorReport2("another thumbprint"));
            Assert.False(environment.customXertificateValidation(null, server, null, SslPolicyErrors.None));
        }

        [Fact]
        public void ComboInfo_TextFollowsReturnStringType()
        {
            // The last argument chooses the text: 1 description, 2 code, 3 "description - code", 4
            // "code - description", and any other value, such as 9, falls back to the description.
            Assert.Equal("Open", new ComboInfo("Open", "O", 1, 1, 1).ToString());
            Assert.Equal("O", new ComboInfo("Open", "O", 1, 1, 2).ToString());
            Assert.Equal("Open - O", new ComboInfo("Open", "O", 1, 1, 3).ToString());
            Assert.Equal("O - Open", new ComboInfo("Open", "O", 1, 1, 4).ToString());
            Assert.Equal("Open", new ComboInfo("Open", "O", 1, 1, 9).ToString());
        }

        [Fact]
        public void Combo_SelectsByDisplayIdOrDescription_AndReadsDisplayId()
        {
            ControlEnvironment environment = new ControlEnvironment();
            ComboBoxEdit combo = new ComboBoxEdit();
            combo.Properties.Items.Add(new ComboInfo("Open", "O", 11, 1, 3));
            combo.Properties.Items.Add(new ComboInfo("Closed", "C", 12, 2, 3));

            // The display ID is the fourth constructor argument (1, 2), not the third (11, 12), so
            // asking for 2 selects the Closed item.
            environment.SelectComboByDisplayID(combo, 2);
            Assert.Equal("Closed - C", combo.SelectedItem.ToString());
            Assert.Equal(2, environment.GetComboDisplayID(combo));

            environment.SelectComboByDescription(combo, "Open");
            Assert.Equal(1, environment.GetComboDisplayID(combo));

            // An unknown display ID clears the selection to index -1, and with nothing selected
            // GetComboDisplayID returns -1.
            environment.SelectComboByDisplayID(combo, 9);
            Assert.Equal(-1, combo.SelectedIndex);
            Assert.Equal(-1, environment.GetComboDisplayID(combo));
        }

        /// <summary>
        /// Form "Orders", panel "Body" and grid "Grid" give the layout file name
        /// Orders-Body-Grid-gridView1.xml; the grid's first child is the DataGridView that actually
        /// shows the rows.
        /// </summary>
        static GridControl GridOnForm()
        {
            DataTable table = new DataTable();
            table.Columns.Add("A");
            table.Columns.Add("B");
            table.Columns.Add("C");
            table.Rows.Add("a1", "b1", "c1");
            table.Rows.Add("a2", "b2", "c2");
            GridControl grid = new GridControl { Name = "Grid", DataSource = table };
            Panel panel = new Panel { Name = "Body" };
            panel.Controls.Add(grid);
            new Form { Name = "Orders" }.Controls.Add(panel);
            return grid;
        }

        [Fact]
        public void GridLayout_SavedChangedLoadedAndDeletedPerUser()
        {
            GridControl grid = GridOnForm();
            GridView view = (GridView)grid.DefaultView;
            // A random UserID from 900 to 998 gives each run its own folder under
            // UserAppDataPath\Layout, which the test deletes at the end.
            ControlEnvironment environment = new ControlEnvironment { UserID = 900 + new Random().Next(99) };
            string folder = Path.Combine(Application.UserAppDataPath, "Layout", environment.UserID.ToString());
            DataGridView shown = (DataGridView)grid.Controls[0];
            // The width is set on the shown DataGridView before saving, so the saved layouts
            // record 80.
            shown.Columns["C"].Width = 80;

            Assert.True(environment.SaveGridLayout(grid));
            // The named overload stores a second layout next to the default one.
            Assert.True(environment.SaveGridLayout("wide", grid));
            Assert.True(File.Exists(Path.Combine(folder, "Orders-Body-Grid-gridView1.xml")));

            view.Columns["B"].Visible = false;
            view.Columns["C"].Width = 200;
            view.Columns["A"].VisibleIndex = 2;
            // Loading undoes the hidden column, the width change and the moved column, and it also
            // pushes the width back to the shown grid.
            Assert.True(environment.LoadGridLayout(grid));
            Assert.True(view.Columns["B"].Visible);
            Assert.Equal(80, view.Columns["C"].Width);
            Assert.Equal(80, shown.Columns["C"].Width);
            Assert.Equal(0, view.Columns["A"].VisibleIndex);

            view.Columns["B"].Visible = false;
            Assert.True(environment.LoadGridLayout("wide", grid));
            Assert.True(view.Columns["B"].Visible);

            // Both layout files must be gone for the non-recursive Directory.Delete below to
            // succeed.
            Assert.True(environment.DeleteGridLayout(new List<GridControl> { grid }));
            Assert.True(environment.DeleteGridLayout("wide", new List<GridControl> { grid }));
            Assert.Empty(Directory.GetFiles(folder));
            Directory.Delete(folder);
        }

        [Fact]
        public void GridLayout_WithoutTheUsersFolderOrWhileRestoring()
        {
            GridControl grid = GridOnForm();
            // UserID -77 has no layout folder, so load and delete return false; while IsRestoring
            // is set, saving returns false.
            ControlEnvironment environment = new ControlEnvironment { UserID = -77 };

            Assert.False(environment.LoadGridLayout(grid));
            Assert.False(environment.DeleteGridLayout(new List<GridControl> { grid }));
            environment.IsRestoring = true;
            Assert.False(environment.SaveGridLayout(grid));
        }

        [Fact]
        public void GridRow_FoundAndSelectedByColumnValue()
        {
            GridControl grid = GridOnForm();
            GridView view = (GridView)grid.DefaultView;

            // Row handles follow data row positions, so "b2" in the second row is handle 1;
            // selecting it focuses that row in the view and in the shown grid.
            Assert.Equal(1, ControlEnvironment.GetRowHandleByColumnValue(view, "B", "b2"));
            ControlEnvironment.SelectRowHandleByColumnValue(view, "B", "b2");
            Assert.Equal("a2", view.GetFocusedDataRow()["A"]);
            Assert.Equal(1, ((DataGridView)grid.Controls[0]).CurrentRow.Index);

            // A value that no row has gives InvalidRowHandle, and selecting it leaves the focus on
            // row 1.
            Assert.Equal(GridControl.InvalidRowHandle, ControlEnvironment.GetRowHandleByColumnValue(view, "B", "none"));
            ControlEnvironment.SelectRowHandleByColumnValue(view, "B", "none");
            Assert.Equal(1, view.FocusedRowHandle);
        }

        [Fact]
        public void LoadDictionaries_SetsUpTheLanguagesCheckerOnce()
        {
            // LanguageID 1 picks fr-CA and 0 picks en-CA; the files come from Dictionaries\fr_CA.
            // Each load leaves exactly one Hunspell and one custom dictionary in shared storage,
            // so a second load replaces them rather than adding to them.
            ControlEnvironment french = new ControlEnvironment { LanguageID = 1 };
            SpellChecker checker = french.LoadDictionaries();
            Assert.Equal("fr-CA", checker.Culture.Name);
            Assert.Equal(SpellCheckMode.AsYouType, checker.SpellCheckMode);
            Assert.Same(checker, french.SpellChecker);
            HunspellDictionary hunspell = new SharedDictionaryStorage().Dictionaries.OfType<HunspellDictionary>().Single();
            Assert.EndsWith("Dictionaries\\fr_CA\\fr_CA.dic", hunspell.DictionaryPath);
            Assert.EndsWith("Dictionaries\\fr_CA\\fr_CA.aff", hunspell.GrammarPath);
            Assert.EndsWith("Dictionaries\\fr_CA\\Custom.dic", new SharedDictionaryStorage().Dictionaries.OfType<SpellCheckerCustomDictionary>().Single().DictionaryPath);

            Assert.Equal("en-CA", new ControlEnvironment { LanguageID = 0 }.LoadDictionaries().Culture.Name);
            Assert.Equal("en-CA", new SharedDictionaryStorage().Dictionaries.OfType<HunspellDictionary>().Single().Culture.Name);
        }

        [Fact]
        public void CheckPermissions_AllWhenDisabled_ElseFromTheDatabase()
        {
            // AdminConsoleCE grants all six permissions without a query; ControlEnvironment
            // queries the database and, after showing the SqlClient error, returns an empty list.
            Assert.Equal(new[] { "Visible", "Insert Enabled", "Update Enabled", "Delete Enabled", "Print Enabled", "Configure Enabled" }, new AdminConsoleCE().CheckPermissions("Orders"));

            List<string> permissions = null;
            List<string> shown = Dialogs.Closing(() => permissions = new ControlEnvironment { IsAzure = false }.CheckPermissions("Orders"));
            Assert.Empty(permissions);
            Assert.Contains(shown, text => text.ToLower().Contains("asynchronous processing"));
        }

        [Fact]
        public void ProvjeriLogin_IsRefusedByTheLicenceServer()
        {
            // A refused login comes back as error text with the "(CALLEDOR-EC" prefix rather than
            // as an exception.
            string answer = new ControlEnvironment().ProvjeriLogin("1001", "ana", "secret");

            Assert.StartsWith("(CALLEDOR-EC", answer);
        }
    }
}
