/*
 * Obsolete shim exposing the shared log4net logger from SILogUtil under an older name.
 */
namespace BRARARIO.Common
{
    using log4net;
    using System;

    [Obsolete("此方法已过时，请使用SILogUtil替换")]
    public class Log4Net
    {
        [Obsolete("此方法已过时，请使用SILogUtil替换")]
        public static ILog Log4net
        {
            get
            {
                return SILogUtil.Log4netInstance;
            }
        }
    }
}
