/*
 * Immutable description of one table column: its name, whether it is a key column, and the
 * TypeCode of its value, all set only by the constructor.
 */
using System;

namespace MELDARIA.LANVEMEX.Data
{
    public class DataParamType
    {
        public DataParamType(string sName, bool bIsKeyParam, TypeCode tc)
        {
            Name = sName;
            IsKeyParam = bIsKeyParam;
            TypeCode = tc;
        }

        public string Name { get; private set; }
        public bool IsKeyParam { get; private set; }
        public TypeCode TypeCode { get; private set; }
    }
}
