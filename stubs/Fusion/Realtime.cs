// Stand-in for Photon Fusion (Fusion.Photon.Realtime): the cloud settings, kept as plain values and never used to connect.
namespace Fusion.Photon.Realtime
{
    public class PhotonAppSettings
    {
        public static PhotonAppSettings Instance { get; } = new PhotonAppSettings();
        public AppSettings AppSettings = new AppSettings();
    }

    public class AppSettings
    {
        public string FixedRegion;

        public AppSettings GetCopy() => (AppSettings)MemberwiseClone();
    }
}
