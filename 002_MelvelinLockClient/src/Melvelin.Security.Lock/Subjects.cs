/*
 * Lists the request subjects; implicit values run from Handshake as 0 to DeleteLogin as 8, so
 * reordering changes them.
 */
using Newtonsoft.Json;

namespace Melvelin.Security.Lock
{
    public enum Subjects
    {
        Handshake,
        GetVersion,
        GetKey,
        GetLocks,
        GetOwners,
        CheckHasMelvelinLock,
        Login,
        GetLogins,
        DeleteLogin,
    }
}
