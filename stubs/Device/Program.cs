// Device stand-in: the start command; reads inputs from stdin, one a line, and prints the screen after each.
using System;
using Android.Gms.Auth.Api.SignIn;
using Xamarin.Android.Net;

namespace VellaTec.Device
{
    public static class Program
    {
        // Device settings: --account email[:GivenName] | --no-account, --location lat,lon | --location none, --strava URL
        public static void Main(string[] args)
        {
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "--no-account") GoogleSignInAccount.DeviceAccount = null;
                else if (args[i] == "--account")
                {
                    var a = args[++i].Split(':', 2);
                    GoogleSignInAccount.DeviceAccount = new GoogleSignInAccount(a[0], a.Length > 1 ? a[1] : null);
                }
                else if (args[i] == "--location") Phone.SetLocation(args[++i].Split(','));
                else if (args[i] == "--strava") AndroidClientHandler.HostMap["www.strava.com"] = args[++i];
            }
            using var phone = new Phone();
            Console.WriteLine(phone.Start());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (Console.IsInputRedirected) Console.WriteLine("> " + line);
                if (line == "quit") break;
                Console.WriteLine(phone.Input(line));
            }
        }
    }
}
