// Stand-in for Photon Fusion (Fusion.Sockets): addresses are only recorded; nothing leaves the process.
namespace Fusion.Sockets
{
    public struct NetAddress
    {
        public string Ip;
        public ushort Port;

        public static NetAddress Any(ushort port = 0) => new NetAddress { Ip = "0.0.0.0", Port = port };
        public static NetAddress CreateFromIpPort(string ip, ushort port) => new NetAddress { Ip = ip, Port = port };
        public override string ToString() => $"{Ip}:{Port}";
    }

    public enum NetConnectFailedReason { }
}
