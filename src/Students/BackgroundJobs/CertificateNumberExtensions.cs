using System.Linq;

namespace Zaltavan.School.Students.BackgroundJobs;

/// <summary>
/// Writes the year, month and day of a certificate date in Chinese numerals, e.g. 2026 → 二〇二六,
/// 12 → 十二, 31 → 三十一.
/// </summary>
public static class CertificateNumberExtensions
{
    private const string Digits = "〇一二三四五六七八九";

    /// <summary>Digit by digit, as a year is read.</summary>
    public static string NumberToUpper(this int number)
    {
        return string.Concat(number.ToString().Select(c => char.IsDigit(c) ? Digits[c - '0'] : c));
    }

    public static string MonthToUpper(this int month)
    {
        return ToChineseUnder100(month);
    }

    public static string DayToUpper(this int day)
    {
        return ToChineseUnder100(day);
    }

    private static string ToChineseUnder100(int value)
    {
        if (value < 10)
        {
            return Digits[value].ToString();
        }
        var tens = value / 10 == 1 ? "十" : Digits[value / 10] + "十";
        return value % 10 == 0 ? tens : tens + Digits[value % 10];
    }
}
