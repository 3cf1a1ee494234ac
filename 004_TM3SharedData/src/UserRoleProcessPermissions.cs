/*
 * Loads the process IDs that the current role and user may run, and answers whether a given
 * process is among them. RetrievePermissions reads one comma-separated Processes value for
 * ControlsEnvironment's RoleID and UserID, turns it into URPPermission items, stores the list and
 * returns it. RetrievePermissionsAsync does the same on a background thread and then runs a caller
 * delegate on the form's thread. IsProcessEnabled only searches the stored list, so it returns
 * false until a retrieval has stored one.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Xml.Serialization;
using System.Threading;
using System.Data.SqlClient;
using GardeZo;

namespace TM3SharedData
{
    public class UserRoleProcessPermissions
    {
        public GardeZo.ControlEnvironment ControlsEnvironment;

        /// <summary>
        /// Replaced as a whole by SetList after each retrieval; it starts empty.
        /// </summary>
        private List<URPPermission> URPPermissions = new List<URPPermission>();

        public void RetrievePermissionsAsync(Form toInvoke, Delegate after)
        {
            List<object> threadargs = new List<object>();
            threadargs.Add(toInvoke);
            threadargs.Add(after);
            Thread t = new Thread(RetrievePermissionsIntermediate);
            // Asks for a single-threaded apartment for the worker thread.
            t.TrySetApartmentState(ApartmentState.STA);
            t.IsBackground = true;
            t.Start(threadargs);
        }

        private void RetrievePermissionsIntermediate(object args)
        {
            // A thread start passes a single object, so the form and the delegate travel in one
            // list in that order.
            if (!(args is List<object>) || (args as List<object>).Count < 2) return;
            Form toInvoke = (args as List<object>)[0] as Form;
            Delegate after = (args as List<object>)[1] as Delegate;
            // Returns without retrieving anything if the form is gone or no delegate was given.
            if (toInvoke == null || toInvoke.IsDisposed || after == null) return;
            RetrievePermissions();
            // Runs the delegate with no arguments on the form's thread, after the list has been
            // stored, so it must take no parameters.
            toInvoke.Invoke(after);
        }

        private delegate void DelegateSetList(Form toInvoke, List<URPPermission> list);
        /// <summary>
        /// RetrievePermissions passes null, so in that path the assignment runs directly on
        /// whichever thread did the retrieval.
        /// </summary>
        private void SetList(Form toInvoke, List<URPPermission> list)
        {
            // Invoke stuff first so we can ignore all the thread handling below
            if (toInvoke != null && toInvoke.InvokeRequired)
            {
                var del = new DelegateSetList(SetList);
                toInvoke.Invoke(del, new object[] { toInvoke, list });
                return;
            }
            URPPermissions = list;
        }

        /// <summary>
        /// Method to make communicate to the TagManager database and retrieve the permissions for this user role
        /// </summary>
        public List<URPPermission> RetrievePermissions()
        {
            // Without an environment there is nothing to query; the stored list stays as it was.
            if (ControlsEnvironment == null)
            {
                return null;
            }

            // The local shadows the field; the field changes only through SetList at the end.
            var URPPermissions = new List<URPPermission>();

            SqlConnection cnPerm = null;
            SqlCommand cmPerm = null;
            SqlDataReader dr = null;
            try
            {
                cnPerm = ControlsEnvironment.GetSQLConnection();
                cnPerm.Open();

                cmPerm = cnPerm.CreateCommand();
                // Only the fixed column and table names are formatted into the text; role and user
                // values go in as parameters.
                cmPerm.CommandText = string.Format(@"select {0} from {1} where RoleID = @RoleID and IndividualID = @IndividualID", "Processes", "EXWEB_GEntity_Individual_Roles");
                cmPerm.Parameters.AddWithValue("@RoleID", ControlsEnvironment.RoleID);
                cmPerm.Parameters.AddWithValue("@IndividualID", ControlsEnvironment.UserID);
                cmPerm.CommandType = CommandType.Text;
                dr = cmPerm.ExecuteReader();

                URPPermission Item = null;
                while (dr.Read())
                {
                    // For example, "3,7,12" yields three items with ProcessIDs 3, 7 and 12. A null
                    // column value or a non-numeric entry throws, and the catch keeps whatever
                    // items were added before that.
                    string[] ProcIDStr = ((string)dr[0]).Split(new char[] { ',' });

                    foreach (string ProcID in ProcIDStr)
                    {
                        Item = new URPPermission();
                        Item.RoleID = ControlsEnvironment.RoleID;
                        Item.ProcessID = Convert.ToInt32(ProcID);
                        Item.UserID = ControlsEnvironment.UserID;
                        URPPermissions.Add(Item);
                    }
                    // Only the first matching row is used.
                    break;
                }

                if (cnPerm != null)
                {
                    cnPerm.Dispose();
                }
                if (cmPerm != null)
                {
                    cmPerm.Dispose();
                }
                if (dr != null)
                {
                    dr.Dispose();
                }
            }
            catch
            {
                if (cnPerm != null)
                {
                    cnPerm.Dispose();
                }
                if (cmPerm != null)
                {
                    cmPerm.Dispose();
                }
                if (dr != null)
                {
                    dr.Dispose();
                }
            }

            // Stored even when empty after a failure, so earlier permissions are replaced.
            SetList(null, URPPermissions);
            return URPPermissions;

        } // RetrievePermissions

        /// <summary>
        /// Method to get the permisions for a a system Process
        /// </summary>
        public bool IsProcessEnabled(int INProcessID)
        {
            bool Enabled = false;
            // The scan stops at the first match, so duplicate entries do no harm.
            foreach(URPPermission Item in URPPermissions)
            {
                if(Item.ProcessID == INProcessID)
                {
                    Enabled = true;
                    break;
                }
            }
            return Enabled;
        } // IsProcessEnabled

    } // class UserRoleProcessPermissions
}
