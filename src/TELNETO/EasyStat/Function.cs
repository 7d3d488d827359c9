/*
 * Numeric codes for the statistical functions; the two test entries use 998 and 999.
 */
namespace TELNETO.EasyStat
{
    public enum Function
    {
        Average = 1,
        VariationCoefficient = 2,
        Gini = 3,
        Theil = 4,
        LQ = 5,
        Jaccard = 6,
        Dice = 7,
        VectorTest = 998,
        MatrixTest = 999
    }
}
