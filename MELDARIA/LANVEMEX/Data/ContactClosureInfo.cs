/*
 * Holds the five values assigned to one contact point as a mutable value object, with equality and
 * hashing over all five fields so two assignments can be compared or used as dictionary keys; an
 * instance must not be changed while it serves as a key.
 */
using System;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// 接点(コンタクトクロージャ)1点の機能割当(DBContactClosure の FUNCTION, PARAMETER, CONTROL, POSITION, SELECTION)
    /// </summary>
    public class ContactClosureInfo
    {
        public ContactClosureInfo(CCFunction nFunction, int nParameter, int nControl, int nPosition, int nSelection)
        {
            this.Function = nFunction;
            this.Parameter = nParameter;
            this.Control = nControl;
            this.Position = nPosition;
            this.Selection = nSelection;
        }

        public CCFunction Function { get; set; }

        public int Parameter { get; set; }

        public int Control { get; set; }

        public int Position { get; set; }

        public int Selection { get; set; }

        public override Boolean Equals(Object obj)
        {
            var obj2 = obj as ContactClosureInfo;
            if (obj2 == null) return false;

            if (Function != obj2.Function) return false;
            if (Parameter != obj2.Parameter) return false;
            if (Control != obj2.Control) return false;
            if (Position != obj2.Position) return false;
            if (Selection != obj2.Selection) return false;

            return true;
        }

        public override int GetHashCode()
        {
            // XOR of the five fields: equal objects hash alike, but swapped values also collide,
            // e.g. Parameter 1 with Control 2 and Parameter 2 with Control 1.
            return (Convert.ToInt32(Function) ^ Parameter ^ Control ^ Position ^ Selection);
        }
    }
}
