/*
 * Plain holder pairing a process ID with the role and user IDs it was granted to; each ID is -1
 * until assigned.
 */
namespace TM3SharedData
{
    public class URPPermission
    {
        private int intProcessID = -1;
        private int intRoleID = -1;
        private int intUserID = -1;

        public int ProcessID
        {
            get { return intProcessID; }
            set { intProcessID = value; }
        }

        public int RoleID
        {
            get { return intRoleID; }
            set { intRoleID = value; }
        }

        public int UserID
        {
            get { return intUserID; }
            set { intUserID = value; }
        }
    }
}
