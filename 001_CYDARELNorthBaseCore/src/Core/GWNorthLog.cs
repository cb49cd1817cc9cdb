/*
 * Holds a Serilogger that starts under a default name with debug off, until SetLog replaces it.
 */
using CYDAREL.North.BaseCore.Utils;

namespace CYDAREL.North.BaseCore.Core
{
    public class GWNorthLog
    {
        public Serilogger Log;

        public GWNorthLog()
        {
            Log = new Serilogger("GWNorthLog",false);

        }
        public void SetLog(string AppName,bool isDebug=false)
        {
            Log= new Serilogger(AppName, isDebug);
        }
    }
}
