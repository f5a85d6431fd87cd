/*
 * Result codes with Ok at zero, failure kinds positive and Undefined negative.
 */
namespace ComponentOwl.Core.Services
{
    #region Enumerations

    internal enum ScriptResult
    {
        Undefined = -1,
        Ok = 0,
        InvalidRequest = 1,
        DatabaseError = 2,
        MailError = 3
    }

    #endregion
}
