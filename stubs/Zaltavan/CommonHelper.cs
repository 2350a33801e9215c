// Stands in for Zaltavan.Core's CommonHelper (the maker's own library): zero-padding of numbers.
namespace Zaltavan.Core;

public static class CommonHelper
{
    /// <summary>
    /// Left-pads the number with '0' to the given width: 7.FillZero() gives "007".
    /// </summary>
    public static string FillZero(this int value, int length = 3)
    {
        return value.ToString().PadLeft(length, '0');
    }
}
