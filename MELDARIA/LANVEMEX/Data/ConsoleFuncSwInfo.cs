/*
 * Pairs a ConsoleFuncSwAssign with a name, which the one-argument constructor sets to an empty
 * string. Equality and hashing combine the assignment's Equals and GetHashCode with the name's
 * case-sensitive ordinal comparison and hash.
 */
using System;

namespace MELDARIA.LANVEMEX.Data
{
    public class ConsoleFuncSwInfo
    {
        public ConsoleFuncSwInfo(ConsoleFuncSwAssign cfsa)
        {
            this.CFSA = cfsa;
            this.Name = "";
        }

        public ConsoleFuncSwInfo(ConsoleFuncSwAssign cfsa, string sName)
        {
            this.CFSA = cfsa;
            this.Name = sName;
        }

        public ConsoleFuncSwAssign CFSA { get; set; }

        public string Name { get; set; }

        public override Boolean Equals(Object obj)
        {
            var obj2 = obj as ConsoleFuncSwInfo;
            if (obj2 == null) return false;
            // A null CFSA or Name on this instance throws NullReferenceException here and in
            // GetHashCode.
            if (this.CFSA.Equals(obj2.CFSA) == false) return false;
            if (this.Name.Equals(obj2.Name) == false) return false;

            return true;
        }

        public override int GetHashCode()
        {
            return this.CFSA.GetHashCode() ^ this.Name.GetHashCode();
        }
    }
}
