/*
 * Three interfaces, each requiring one parameterless retranslate callback that an implementing
 * type must provide.
 */
namespace TORRERIA
{
    public interface IDynTrans
    {
        void onRetranslate();
    }

    public interface IDynTransAfter
    {
        void onRetranslateAfter();
    }
    public interface IDynTransBefore
    {
        void onRetranslateBefore();
    }
}
