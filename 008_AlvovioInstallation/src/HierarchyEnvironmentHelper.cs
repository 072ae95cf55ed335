/*
 * Exposes hierarchy checks and database preconfiguration through a MarshalByRefObject, so callers
 * in another application domain can invoke them by reference. Each method only forwards to
 * HierarchyHelper or Database.
 */
using System;
using Alvovio.Installation.PlatformInterface;

namespace Alvovio.Installation
{
    [Serializable]
    public class HierarchyEnvironmentHelper : MarshalByRefObject
    {
        public HierarchyEnvironmentHelper()
        {

        }

        public bool IsHierarchyEnvironmentExist()
        {
            return HierarchyHelper.IsHierarchy();
        }

        public bool IsNTierHierarchyEnvironmentExist()
        {
            return HierarchyHelper.IsNTierHierarchy();
        }

        public bool IsChildSmp()
        {
            return HierarchyHelper.IsChildSMP();
        }

        public bool IsParentSmp()
        {
            return HierarchyHelper.IsParentSMP();
        }

        public void PreconfigureDb(string SqlServerName, string DatabaseName, bool UseWindowsAuthentication, string username, string password, int DatabaseTimeout)
        {
            // The boolean picks the login type: true passes the Windows user type and false the
            // SQL user type. The server, database, credentials and timeout are forwarded
            // unchanged.
            Database.PreconfigureDatabase(SqlServerName, DatabaseName, UseWindowsAuthentication ? DbUserType.SIM_DB_USER_TYPE_WINDOWS : DbUserType.SIM_DB_USER_TYPE_SQL, username, password, DatabaseTimeout);
        }
    }
}
