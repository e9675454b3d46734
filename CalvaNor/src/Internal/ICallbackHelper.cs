/*
 * Contract for reporting errors with a result code and a message, optionally tied to a file
 * number.
 */
using CalvaNor.FaçadeHelper;

namespace CalvaNor.Internal
{

    public interface ICallbackHelper
    {
        void LogError(Enm_SC_Result result, string msg);
        void LogError(Enm_SC_Result result, int fileNumber, string msg);
    }
}
