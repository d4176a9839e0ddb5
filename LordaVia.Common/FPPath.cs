/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
namespace LordaVia.Common
{
    public class FPPath
    {
        public FPPath()
        {

        }
    }
}
