/*
 * Holds DrugHelper, which has only an empty public constructor.
 */
namespace BRARARIO.Common
{
    public class DrugHelper
    {
        public DrugHelper()
        { }

    }
}
