/*
 * Holds one assignment as a value made of a CFSFunction, an integer parameter and a position. Two
 * instances are equal when all three match. The hash XORs the function's integer value with the
 * other two fields, so equal instances hash alike.
 */
using MELDARIA.LANVEMEX.Data;
using System;

namespace MELDARIA.LANVEMEX.Data
{
    public class ConsoleFuncSwAssign
    {
        public ConsoleFuncSwAssign(CFSFunction nFunction, int nParameter, int nPosition)
        {
            this.Function = nFunction;
            this.Parameter = nParameter;
            this.Position = nPosition;
        }

        public CFSFunction Function { get; set; }

        public int Parameter { get; set; }

        public int Position { get; set; }

        public override Boolean Equals(Object obj)
        {
            var obj2 = obj as ConsoleFuncSwAssign;
            if (obj2 == null) return false;

            if (Function != obj2.Function) return false;
            if (Parameter != obj2.Parameter) return false;
            if (Position != obj2.Position) return false;

            return true;
        }

        public override int GetHashCode()
        {
            // XOR lets different triples collide: parameter 1 with position 2 hashes the same as
            // parameter 2 with position 1, and Equals still tells them apart.
            return (Convert.ToInt32(Function) ^ Parameter ^ Position);
        }
    }
}
