// Stand-in for the live-view server's memory: the view of each device and serial (the state the
// device pushed, its browser connections, open clicks and uploaded files) and the master-URL
// signatures it issued or revoked.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace LiveViewServer
{
    public class DeviceView
    {
        public string Device;
        public string Snr;
        public string Hashcode;
        public string Language;
        public string DeviceConnectionId;
        public bool AcksClicks;
        public DateTime LastHeartbeat;
        // Last call per state key (e.g. "SetOpacity:anchor_left", "Logo"), replayed to a joining browser.
        public readonly Dictionary<string, (string Method, object[] Args)> State = new Dictionary<string, (string, object[])>();
        public readonly Dictionary<string, string> Browsers = new Dictionary<string, string>();
        public readonly Dictionary<string, string> PendingClicks = new Dictionary<string, string>();
        public readonly Dictionary<string, (byte[] Data, string FileName)> Files = new Dictionary<string, (byte[], string)>(StringComparer.Ordinal);

        public string Group => "view:" + Device + "/" + Snr;
    }

    public class LiveViewStore
    {
        private readonly object _lock = new object();
        private readonly Dictionary<string, DeviceView> _views = new Dictionary<string, DeviceView>();
        private readonly Dictionary<string, DeviceView> _byConnection = new Dictionary<string, DeviceView>();
        private readonly HashSet<string> _revoked = new HashSet<string>();
        private readonly byte[] _secret = RandomNumberGenerator.GetBytes(32);
        public readonly List<string> DevicesNotInDatabase = new List<string>();

        public object Lock => _lock;

        public DeviceView Open(string device, string snr, string hashcode, string language, string connectionId)
        {
            lock (_lock)
            {
                if (!_views.TryGetValue(device + "/" + snr, out var view))
                    _views[device + "/" + snr] = view = new DeviceView { Device = device, Snr = snr };
                view.Hashcode = hashcode;
                view.Language = language;
                view.DeviceConnectionId = connectionId;
                view.AcksClicks = false;
                _byConnection[connectionId] = view;
                return view;
            }
        }

        public DeviceView Remove(string device, string snr)
        {
            lock (_lock)
            {
                if (!_views.Remove(device + "/" + snr, out var view))
                    return null;
                foreach (var id in _byConnection.Where(c => c.Value == view).Select(c => c.Key).ToList())
                    _byConnection.Remove(id);
                return view;
            }
        }

        public DeviceView Find(string device, string snr, string hashcode)
        {
            lock (_lock)
            {
                return _views.TryGetValue(device + "/" + snr, out var view) && view.Hashcode == hashcode ? view : null;
            }
        }

        public DeviceView Current(string device, string snr)
        {
            lock (_lock)
            {
                return _views.TryGetValue(device + "/" + snr, out var view) ? view : null;
            }
        }

        public DeviceView OfConnection(string connectionId)
        {
            lock (_lock)
            {
                return _byConnection.TryGetValue(connectionId, out var view) ? view : null;
            }
        }

        public void Join(DeviceView view, string connectionId, string clientType)
        {
            lock (_lock)
            {
                view.Browsers[connectionId] = clientType;
                _byConnection[connectionId] = view;
            }
        }

        public void Leave(string connectionId)
        {
            lock (_lock)
            {
                _byConnection.Remove(connectionId);
            }
        }

        // Master URL: {base}/{device}/{snr}/master/{yyMMdd}/{nonce}/{signature}
        public (string Path, string Signature) IssueMasterPath(string device, string snr, string date)
        {
            string nonce = Convert.ToHexString(RandomNumberGenerator.GetBytes(4)).ToLowerInvariant();
            string signature = Sign(device, snr, date, nonce);
            return ($"/{device}/{snr}/master/{date}/{nonce}/{signature}", signature);
        }

        public string Sign(string device, string snr, string date, string nonce)
        {
            using var hmac = new HMACSHA256(_secret);
            return Convert.ToHexString(hmac.ComputeHash(Encoding.UTF8.GetBytes(device + "|" + snr + "|" + date + "|" + nonce))).ToLowerInvariant();
        }

        /// <summary>A master URL is good while its signature matches, is not revoked and its day has not passed.</summary>
        public bool IsMasterValid(string device, string snr, string date, string nonce, string signature)
        {
            if (!DateTime.TryParseExact(date, "yyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var until) || until < DateTime.Today)
                return false;
            if (!CryptographicOperations.FixedTimeEquals(Encoding.ASCII.GetBytes(Sign(device, snr, date, nonce)), Encoding.ASCII.GetBytes(signature ?? "")))
                return false;
            lock (_lock)
            {
                return !_revoked.Contains(signature);
            }
        }

        public void Revoke(string signature)
        {
            lock (_lock)
            {
                _revoked.Add(signature);
            }
        }
    }
}
