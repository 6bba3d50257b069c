/*
 * Pairs the from and to values of a swap, stored as the constructor receives them.
 */
namespace MatchThree
{
    public class CSwapInfo
    {
        public CRPair m_oSwapFrom;
        public CRPair m_oSwapTo;

        public CSwapInfo(CRPair oFrom, CRPair oTo)
        {
            m_oSwapFrom = oFrom;
            m_oSwapTo = oTo;
        }
    }
}
