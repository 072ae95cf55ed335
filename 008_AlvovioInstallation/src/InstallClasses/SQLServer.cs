/*
 * Holds a SQL Server's name, instance, clustering flag and version as strings; ToString returns
 * only Name, so lists show just that.
 */
using System;

namespace Alvovio.Installation.InstallClasses
{
    internal class SQLServer
    {
        public string Name = "";
        public string InstanceName = "";
        public string IsClustered = "";
        public string Version = "";

        public override string ToString()
        {
            return Name;
        }

        #region Constructors (1) 

        public SQLServer()
        {
        }

        #endregion Constructors 
    }
}
