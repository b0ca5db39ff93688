/*
 * The ids of the device DTM's UI functions, one id space for the function classes (DtmUserInterfaceFunction), the
 * manifest, the device model that declares them and the UserInterfaceConnector that starts an observation for the
 * four observer ids (the CommunicationController polls 202, 203, 208 and 210).
 */
namespace Altatec.Device.Dtm.UserInterface
{
    public enum Functions
    {
        TelralorReview = 201,
        DynamicObserver = 202,
        HarmonicsSpectrumObserver = 203,
        Configuration = 204,
        Output = 205,
        Corrections = 206,
        Filters = 207,
        DeviceObserver = 208,
        Calibration = 209,
        VariablesObserver = 210,
        Additional = 211,
    }
}
