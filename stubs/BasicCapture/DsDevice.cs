// Plain stand-in for DirectShowLib's capture device moniker: a DirectShow device known by its name.
namespace DirectShowLib
{
    public class DsDevice
    {
        internal DsDevice(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
