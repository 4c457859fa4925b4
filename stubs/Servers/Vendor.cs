// Stand-in part of the Servers program (see Program.cs): Vendor. Not the real service.
using System.Net;

namespace Servers
{
    public static class Vendor
    {
        public static bool Handle(HttpListenerContext ctx)
        {
            return false;
        }
    }
}
