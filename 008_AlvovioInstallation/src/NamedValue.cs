/*
 * A name and value pair, used as one instance entry of a statistic, equal to another only when
 * both strings match.
 */
#region Directives
#region .NetFramework Directives

using System;

#endregion
#endregion

namespace Alvovio.Installation
{
    public class NamedValue : IEquatable<NamedValue>
    {
        public string Name
        {
            get;
            set;
        }

        public string Value
        {
            get;
            set;
        }

        public bool Equals(NamedValue other)
        {
            // Ordinal string comparison; two null names, or two null values, count as equal.
            if (Name == other.Name && Value == other.Value)
                return true;
            
            return false;

        }
    }
}
