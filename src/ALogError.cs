/*
 * Abstract base class carrying the attribute that installs GlobalExceptionHandler on WCF services.
 */
namespace BRARARIO.Common
{
    [GlobalExceptionHandlerBehaviour(typeof(GlobalExceptionHandler))]
    public abstract class ALogError
    {
        protected ALogError()
        {
        }
    }
}
