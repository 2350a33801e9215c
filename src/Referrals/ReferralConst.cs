/*
 * Holds the maximum lengths of referral text: 256 for a note and 128 for a title.
 */
namespace Zaltavan.School.Referrals;

public static class ReferralConst
{
    public const int NoteMaxLength = 256;
    public const int TitleMaxLength = 128;
}
