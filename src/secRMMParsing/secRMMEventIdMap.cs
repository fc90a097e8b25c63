namespace secRMMParsing
{
    /// <summary>
    /// Event ids that the readers look for by name. Trial mode and licence failure are the ids that
    /// CreateEventRecord hands to secRMMEventLicensing. A cancel request is written when a user
    /// cancels a read; it is no event of the dispatch, makes no row, and the readers skip it.
    /// </summary>
    public enum secRMMEventIdMap
    {
        SECRMM_EVENT_ID_CANCEL_REQUEST = 200,
        SECRMM_EVENT_ID_TRIAL_MODE = 600,
        SECRMM_EVENT_ID_LICENSE_FAILURE = 601
    }
}
