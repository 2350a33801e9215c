/*
 * Pairs a Term with its TermMeasureUnit; both stay null until assigned.
 */
using Zaltavan.School.Terms;

namespace Zaltavan.School.Terms;

public class TermWithNavigationProperties
{
    public Term Term { get; set; }
    public TermMeasureUnit TermMeasureUnit { get; set; }


    public TermWithNavigationProperties()
    {
    }

}
