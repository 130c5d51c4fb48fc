namespace Zallabex.Core
{
    /// <summary>
    /// Result codes handed to ResponseViewActivity as "controllerResponse"; a code outside 1 to 6
    /// shows the error screen with the given message.
    /// </summary>
    public enum CController
    {
        PAYPAL_ACCESS = 0,
        ACCESS_NOT_CREATED = 5,
        ACCESS_CREATED = 6
    }
}
