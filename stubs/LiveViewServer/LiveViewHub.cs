// Stand-in for the live-view server's SignalR hub "/liveView": the device client (SignalRClient)
// sets up its view and pushes its state; browser connections join a view, get its state and send
// the customer's clicks, which reach the device as OnXxx / OnXxxAck messages.
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;

namespace LiveViewServer
{
    public class LiveViewHub : Hub
    {
        private readonly LiveViewStore _store;

        public LiveViewHub(LiveViewStore store)
        {
            _store = store;
        }

        // ---- device client: invokes ----

        public async Task InitDeviceFolder(string device, string snr, string hashcode, string language)
        {
            if (string.IsNullOrEmpty(device) || string.IsNullOrEmpty(snr) || string.IsNullOrEmpty(hashcode))
                throw new HubException("device, snr and hashcode are needed");
            var view = _store.Open(device, snr, hashcode, language, Context.ConnectionId);
            int browsers;
            lock (_store.Lock)
                browsers = view.Browsers.Count;
            Console.WriteLine($"InitDeviceFolder {device}/{snr}/{hashcode} ({language})");
            await Clients.Caller.SendAsync("GetAllConnectedBrowserClients", browsers);
        }

        public void RegisterClientFeatures(int version)
        {
            var view = DeviceOfCaller();
            lock (_store.Lock)
                view.AcksClicks = version >= 1;
        }

        public async Task DeleteFolder(string device, string snr)
        {
            var view = _store.Remove(device, snr);
            if (view == null)
                return;
            Console.WriteLine($"DeleteFolder {device}/{snr}");
            await Clients.Group(view.Group).SendAsync("ReloadPage");
            foreach (var browser in view.Browsers.Keys.ToList())
                await Groups.RemoveFromGroupAsync(browser, view.Group);
        }

        // ---- device client: sends ----

        public void Heartbeat()
        {
            var view = DeviceOfCaller();
            lock (_store.Lock)
                view.LastHeartbeat = DateTime.UtcNow;
        }

        public async Task ConfirmClick(string clickId)
        {
            var view = DeviceOfCaller();
            string browser;
            lock (_store.Lock)
            {
                if (!view.PendingClicks.Remove(clickId, out browser))
                    return;
            }
            await Clients.Client(browser).SendAsync("ClickConfirmed", clickId);
        }

        public Task SetOpacity(string key, bool visible) => Keep("SetOpacity:" + key, "SetOpacity", key, visible);
        public Task SetFrequency(string key, string frequency) => Keep("Frequency:" + key, "SetFrequency", key, frequency);
        public Task SetFrequencyText(string key, string text) => Keep("Frequency:" + key, "SetFrequencyText", key, text);
        public Task SetFrequencyColor(string key, string color) => Keep("SetFrequencyColor:" + key, "SetFrequencyColor", key, color);
        public Task SetTitle(int step) => Keep("SetTitle", "SetTitle", step);
        public Task SetLogo(string path) => Keep("Logo", "SetLogo", path);
        public Task HideLogo() => Keep("Logo", "HideLogo");
        public Task setSpeakerCount(bool[] isVisible) => Keep("setSpeakerCount", "setSpeakerCount", isVisible);
        public Task setConeColoring(bool value) => Keep("setConeColoring", "setConeColoring", value);
        public Task setConeVisibility(bool value) => Keep("setConeVisibility", "setConeVisibility", value);
        public Task setNumberColumnVisibility(bool value) => Keep("setNumberColumnVisibility", "setNumberColumnVisibility", value);
        public Task setAutomaticScaleConfirm(bool value) => Keep("setAutomaticScaleConfirm", "setAutomaticScaleConfirm", value);
        public Task SetShowPDFStatus(bool value) => Keep("SetShowPDFStatus", "SetShowPDFStatus", value);
        public Task SetPlayingStatus(bool value) => Keep("SetPlayingStatus", "SetPlayingStatus", value);
        public Task SetRepeatButtonVisibility(bool value) => Keep("SetRepeatButtonVisibility", "SetRepeatButtonVisibility", value);
        public Task SetRevoloudData(int[] colors, bool iconsVisible) => Keep("SetRevoloudData", "SetRevoloudData", colors, iconsVisible);
        public Task SetAudiogramData(int?[][] left, int?[][] right) => Keep("SetAudiogramData", "SetAudiogramData", left, right);
        public Task SetAudiogramCheckBoxVisibility_elements(bool value) => Keep("SetAudiogramCheckBoxVisibility_elements", "SetAudiogramCheckBoxVisibility_elements", value);
        public Task SetAudiogramCheckBoxVisibility_data(bool value) => Keep("SetAudiogramCheckBoxVisibility_data", "SetAudiogramCheckBoxVisibility_data", value);

        public Task SetAudiogramElementsVisibility(bool bananaOld, bool bananaNew, bool bananaNewInfo, bool letters, bool indicationLine, bool symbols)
            => Keep("SetAudiogramElementsVisibility", "SetAudiogramElementsVisibility", bananaOld, bananaNew, bananaNewInfo, letters, indicationLine, symbols);

        public Task SetAudiogramPlotVisibility(bool LL, bool KL, bool MCL, bool US, bool FF, bool EN, bool HA1, bool HA2, bool HA3, bool HA4)
            => Keep("SetAudiogramPlotVisibility", "SetAudiogramPlotVisibility", LL, KL, MCL, US, FF, EN, HA1, HA2, HA3, HA4);

        public Task SetTemplate(string category, string snr, string extra) => Keep("Template", "SetTemplate", category, snr, extra);
        public Task setMatrixTest(string language, string snr, string extra) => Keep("Template", "setMatrixTest", language, snr, extra);
        public Task ReloadPage() => Keep(null, "ReloadPage");
        public Task DeleteMarker() => Keep(null, "DeleteMarker");

        // ---- browser ----

        /// <summary>A browser opens the customer view /{device}/{snr}/{hash}/ and gets its state.</summary>
        public async Task JoinView(string device, string snr, string hashcode, string clientType)
        {
            var view = _store.Find(device, snr, hashcode) ?? throw new HubException("no such view");
            _store.Join(view, Context.ConnectionId, clientType);
            await Groups.AddToGroupAsync(Context.ConnectionId, view.Group);
            (string Method, object[] Args)[] state;
            string deviceConnection;
            lock (_store.Lock)
            {
                state = view.State.Values.ToArray();
                deviceConnection = view.DeviceConnectionId;
            }
            foreach (var call in state)
                await Clients.Caller.SendCoreAsync(call.Method, call.Args);
            if (deviceConnection != null)
                await Clients.Client(deviceConnection).SendAsync("GetClientType", clientType);
        }

        public Task<string> ScaleClick(int level, int side) => Click("OnScaleClick", level, side);
        public Task<string> RepeatButtonClick() => Click("OnRepeatButtonClick");
        public Task<string> ContinueButtonClick() => Click("OnContinueButtonClick");
        public Task<string> DirectionalHearingConfirmClick(int speaker) => Click("OnDirectionalHearingConfirmClick", speaker);
        public Task<string> MatrixTestConfirmClick(int[] result) => Click("OnMatrixTestConfirmClick", result);

        public override async Task OnDisconnectedAsync(Exception exception)
        {
            var view = _store.OfConnection(Context.ConnectionId);
            _store.Leave(Context.ConnectionId);
            if (view != null)
            {
                bool wasBrowser;
                int left;
                string deviceConnection;
                lock (_store.Lock)
                {
                    wasBrowser = view.Browsers.Remove(Context.ConnectionId);
                    left = view.Browsers.Count;
                    if (view.DeviceConnectionId == Context.ConnectionId)
                        view.DeviceConnectionId = null;
                    deviceConnection = view.DeviceConnectionId;
                }
                if (wasBrowser && deviceConnection != null)
                {
                    await Clients.Client(deviceConnection).SendAsync("BrowserClientDisconnected", Context.ConnectionId);
                    if (left == 0)
                        await Clients.Client(deviceConnection).SendAsync("NoBrowserClientConnected");
                }
            }
            await base.OnDisconnectedAsync(exception);
        }

        // ---- helpers ----

        private DeviceView DeviceOfCaller()
        {
            var view = _store.OfConnection(Context.ConnectionId);
            if (view == null || view.DeviceConnectionId != Context.ConnectionId)
                throw new HubException("InitDeviceFolder first");
            return view;
        }

        /// <summary>Keeps the call as the state under key (none for one-off calls) and passes it to the view's browsers.</summary>
        private Task Keep(string key, string method, params object[] args)
        {
            var view = DeviceOfCaller();
            if (key != null)
            {
                lock (_store.Lock)
                    view.State[key] = (method, args);
            }
            return Clients.Group(view.Group).SendCoreAsync(method, args);
        }

        /// <summary>
        /// Passes a browser's click to the device: with a click id to confirm when the device
        /// registered the click confirmation, else plainly. Returns the click id (null without).
        /// </summary>
        private async Task<string> Click(string method, params object[] args)
        {
            var view = _store.OfConnection(Context.ConnectionId);
            string deviceConnection;
            string clickId = null;
            lock (_store.Lock)
            {
                if (view == null || !view.Browsers.ContainsKey(Context.ConnectionId))
                    throw new HubException("JoinView first");
                deviceConnection = view.DeviceConnectionId ?? throw new HubException("device not connected");
                if (view.AcksClicks)
                {
                    clickId = Guid.NewGuid().ToString("N");
                    view.PendingClicks[clickId] = Context.ConnectionId;
                }
            }
            if (clickId == null)
                await Clients.Client(deviceConnection).SendCoreAsync(method, args);
            else
                await Clients.Client(deviceConnection).SendCoreAsync(method + "Ack", args.Append(clickId).ToArray());
            return clickId;
        }
    }
}
