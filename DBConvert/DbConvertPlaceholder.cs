/*
 * Declares an empty public class with no members, fields or behavior.
 */
namespace DBConvert
{
    public class DbConvertPlaceholder
    {
    }
}
