/*
 * Connects this process to a separate effects server over a local WCF named pipe and keeps that
 * connection alive. The static EffectsClientHelper is the entry point. Most of its methods log
 * their own failures instead of passing them on. Its Finish tears down the one Effects_WcfClient
 * it holds and sets the flag that WaitForFinish polls. Effects_WcfClient opens its proxy lazily
 * through ServerProxy, checks each new channel with an echo call, and drops the proxy after a
 * failed call so the next access reconnects. A one-second timer sends heartbeat calls while the
 * link is idle; once the server endpoint is gone, the timer stops itself and asks the helper to
 * close the server process.
 */
namespace CalvaNor.Hardware
{
  using Internal;
  using CalvaNor.Base;
  using System;
  using System.ServiceModel;
  using System.Threading;

  public static class EffectsClientHelper
  {
    private static Effects_WcfClient _wcfClient;
    private static bool _startFailed = false;
    /// <summary>
    /// Starts true, so WaitForFinish returns at once until some code sets this flag to false.
    /// </summary>
    private static bool _hasFinished = true;
    private static bool _closingServerProcess = false;

    public static void BeginStart()
    {
      try
      {
      }
      catch (Exception eMain)
      {
        SCLogger.Log(
          "EffectsClientHelper.BeginStart error " + Environment.NewLine +
          "- effects control will not be available" + Environment.NewLine +
          "Error details: " + eMain.FullMessage_ForLog());
      }
    } // BeginStart

    private static void Start()
    {
      try
      {
      }
      catch (Exception eMain)
      {
        _startFailed = true;
        SCLogger.Log(
          "EffectsClientHelper.Start error " + Environment.NewLine +
          "- the devices provided by EarTrumpet library cannot be used." + Environment.NewLine +
          "Error details: " + eMain.FullMessage_ForLog());
      }
    } // Start

    public static void BeginSettingEffects(Enm_Step step, EffectsSoundcard[] soundcards)
    {
      try
      {
      }
      catch (Exception eMain)
      {
        SCLogger.Log("EffectsClientHelper.BeginSettingEffects error ({0} for {1}):".FormatWith(step, soundcards.Describe()) + Environment.NewLine +
           "   " + eMain.FullMessage_ForLog());
      }
    }

    public static void Begin_Finishing_WithSettingEffects(EffectsSoundcard[] soundcards)
    {
      try
      {
      }
      catch (Exception eMain)
      {
        SCLogger.Log("EffectsClientHelper.Begin_Finishing_WithSettingEffects error (for " + soundcards.Describe() + "):" + Environment.NewLine +
           "   " + eMain.FullMessage_ForLog());
      }
    }

    /// <summary>
    /// Requests the operation lock for both the SetEffect and SetEffect_Finishing kinds under this
    /// caller name. Anything that throws is logged together with the step and the soundcards, and
    /// is not passed on to the caller.
    /// </summary>
    public static void SetEffects(Enm_Step step, EffectsSoundcard[] soundcards)
    {
      try
      {
        // OpLock testen...
        OpLockCoordinator.RequireLock(new[] { Enm_OpLock_Type.SetEffect, Enm_OpLock_Type.SetEffect_Finishing },
          "EffectsClientHelper.SetEffects");
      }
      catch (Exception eMain)
      {
        SCLogger.Log("EffectsClientHelper.SetEffects error ({0} for {1}):".FormatWith(step, soundcards.Describe()) + Environment.NewLine +
           "   " + eMain.FullMessage_ForLog());
      }
    } // SetEffects

    public static void Finish_WithSettingEffects(EffectsSoundcard[] soundcards)
    {
    }

    public static void Finish()
    {
      try
      {
        if (_wcfClient != null)
        {
          _wcfClient.Finish();
        }
        // The reference is cleared after the client's Finish, so a second call to this method
        // skips the client call.
        _wcfClient = null;
      }
      catch (Exception eMain)
      {
        SCLogger.Log("EffectsClientHelper.Finish error: " + eMain.FullMessage_ForLog());
      }
      finally
      {
        // Set in finally, so WaitForFinish stops waiting even when the client's Finish throws.
        _hasFinished = true;
      }
    } // Finish

    public static bool HasFinished { get { return _hasFinished; } }
    public static void WaitForFinish()
    {
      // Polls every 20 ms with no timeout, so this blocks for as long as the flag stays false.
      while (!_hasFinished)
        Thread.Sleep(20);
    } // WaitForFinish

    private static void CurrentDomain_DomainUnload(object sender, EventArgs e)
    {
      // Forwards the domain-unload event to CloseServerProcess.
      CloseServerProcess();
    }
    internal static void CloseServerProcess()
    {
      try
      {
      }
      catch (Exception eMain)
      {
        SCLogger.Log("EffectsClientHelper.CloseServerProcess error: " + eMain.FullMessage_ForLog());
      }
    }

  } // class


  /// <summary>
  /// Client side of the effects contract: each contract call is forwarded to a pipe proxy that is
  /// created on demand.
  /// </summary>
  [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
  public class Effects_WcfClient : I_CalvaNor_Effects_Service
  {
    /// <summary>
    /// Stamped by every ServerProxy access; the heartbeat sends nothing while this is less than one
    /// second old.
    /// </summary>
    private DateTime _lastCallTime = DateTime.MinValue;

    /// <summary>
    /// Null until the first ServerProxy access, and again after any failed call or Finish; the next
    /// access then reconnects.
    /// </summary>
    private I_CalvaNor_Effects_Service _serverProxy;

    public Effects_WcfClient()
    {
    }

    public string TestOp(string arg)
    {
      try
      {
        string result = ServerProxy.TestOp(arg);
        return result;
      }
      catch (Exception eMain)
      {
        // Dropping the proxy after a failure makes the next ServerProxy access build a fresh
        // channel instead of reusing one that has faulted.
        _serverProxy = null;
        throw new Exception("Effects_WcfClient.TestOp error: ", eMain);
      }
    } // TestOp

    private System.Timers.Timer _timer;
    private const string HEARTBEAT = "heartbeat";

    public SetEffectsResult SetEffects(Enm_Step step, EffectsSoundcard[] soundcards)
    {
      try
      {
        SetEffectsResult result = ServerProxy.SetEffects(step, soundcards);
        return result;
      }
      catch (Exception eMain)
      {
        // Same reconnect-on-next-use rule as TestOp; the original error travels as the inner
        // exception.
        _serverProxy = null;
        throw new Exception("Effects_WcfClient.SetEffects error: ", eMain);
      }
    } // SetEffects

    public void Finish()
    {
      try
      {
        if (_timer != null)
        {
          // Each teardown step has its own try, so a failure while stopping or closing the timer
          // still lets the server Finish call run.
          try { _timer.Stop(); }
          catch (Exception ee)
          { SCLogger.Log("Effects_WcfClient.Finish error while finishing local heartbeat timer (Timer.Stop): " + ee.FullMessage_ForLog()); }

          try { _timer.Close(); }
          catch (Exception ee)
          { SCLogger.Log("Effects_WcfClient.Finish error while finishing local heartbeat timer (Timer.Close): " + ee.FullMessage_ForLog()); }

          _timer = null;
        }
      }
      catch (Exception eMain)
      {
        SCLogger.Log("Effects_WcfClient.Finish error while finishing local heartbeat timer: " + eMain.FullMessage_ForLog());
      }

      try
      {
        // Uses the field rather than ServerProxy, so finishing never opens a new connection just
        // to close it; the proxy is cleared in finally even if the call throws.
        _serverProxy?.Finish();
      }
      catch (Exception eMain)
      {
        SCLogger.Log("Effects_WcfClient.Finish error while calling Server.Finish: " + eMain.FullMessage_ForLog());
      }
      finally
      {
        _serverProxy = null;
      }
      // Hier soll nicht die Eigenschaft EffectsClient.Finish aufgerufen werden,
      // weil diese die Methode EffectsClienthelper.Finish aufruft, und diese wiederum diese Methode hier...
    } // Finish

    private I_CalvaNor_Effects_Service ServerProxy
    {
      get
      {
        // When no proxy exists, StartClient is called, and it throws on failure. The second null
        // check guards against a StartClient that returns without setting one.
        if (_serverProxy == null)
          StartClient();

        if (_serverProxy == null)
          throw new Exception("Could not establish connection to server - ServerProxy is NULL after call to StartClient.");

        // Every access refreshes this stamp, heartbeat calls included.
        _lastCallTime = DateTime.Now;

        return _serverProxy;
      }
    } // ServerProxy

    public void StartClient()
    {
      try
      {
        I_CalvaNor_Effects_Service serverProxy = CreateServerProxy();
        _serverProxy = serverProxy;

        // The timer is created only once and survives reconnects; it is cleared only by Finish or
        // by the heartbeat's endpoint-lost path.
        if (_timer == null)
        {
          // Elapsed fires every 1000 ms on a thread-pool thread and keeps repeating because
          // AutoReset is true.
          _timer = new System.Timers.Timer(1000);
          _timer.AutoReset = true;
          _timer.Elapsed += HeartbeatIntervalPassed;
          _timer.Enabled = true;
        }
      }
      catch (Exception eMain)
      {
        throw new Exception("Effects_WcfClient.StartClient error: ", eMain);
      }
    } // StartClient

    private static I_CalvaNor_Effects_Service CreateServerProxy()
    {
      // The endpoint is chosen by whether the operating system is 64-bit, not by the bitness of
      // this process.
      var wcfEndpointAdress = Environment.Is64BitOperatingSystem ?
      "net.pipe://localhost/Effects/Pipe_CalvaNor_Effects_64" :
      "net.pipe://localhost/Effects/Pipe_CalvaNor_Effects_32";
      var channelFactory = new ChannelFactory<I_CalvaNor_Effects_Service>(
            WcfConnectionHelper.GetBinding(),
            new EndpointAddress(wcfEndpointAdress));

      var serverProxy = channelFactory.CreateChannel();
      if (serverProxy == null)
        throw new Exception("Channelfactory has not returned a valid server proxy.");

      // The server must echo the test word exactly; any other reply, including null, rejects the
      // channel.
      string testWord = "OK";
      string response;

      try
      {
        response = serverProxy.TestOp(testWord);
      }
      catch (Exception eMain)
      {
        throw new Exception("Error in first test call to server: ", eMain);
      }

      if (response != testWord)
        throw new Exception("The server test call has returned \"" + response + "\" instead of \"" + testWord + "\".");

      return serverProxy;
    } // CreateServerProxy

    #region ==================== HEARTBEAT ===================

    private static TimeSpan _heartbeatLogInterval = TimeSpan.FromMinutes(1);
    private static DateTime _nextLogTimeHeartbeat = DateTime.Now;
    private static readonly TimeSpan ONE_HOUR = TimeSpan.FromHours(1);
    private static readonly TimeSpan ONE_DAY = TimeSpan.FromDays(1);
    private static readonly TimeSpan ONE_SECOND = TimeSpan.FromSeconds(1);

    /// <summary>
    /// Retries CreateServerProxy with a 5 ms pause until an attempt succeeds, and discards each
    /// failed attempt's exception. There is no attempt limit, so the method returns only once the
    /// server answers.
    /// </summary>
    public void TryToReachServer()
    {
      try
      {
        int c = 1;
        int c_max = c;
        var c_stop = DateTime.Now;

        while (true)
        {
          try
          {
            // c_max doubles after each log, so only trials 1, 2, 4, 8, 16 and so on are logged.
            if (c == c_max)
            {
              SCLogger.Log($"Effects_WcfClient.TryToReachServer - Connection trial no. {c} ...");
              c_max = c_max * 2;
            }

            _serverProxy = CreateServerProxy();

            if (_timer == null)
            {
              _timer = new System.Timers.Timer(1000);
              _timer.AutoReset = true;
              _timer.Elapsed += HeartbeatIntervalPassed;
              _timer.Enabled = true;
            }

            // The average is the total elapsed time divided by the trial count; for example, 8
            // trials over 400 ms report 50 ms per trial.
            var c_end = DateTime.Now;
            var dTotal = c_end - c_stop;
            var divider = (TimeSpanMultiplierAndDivider)c.ToDouble();
            TimeSpan totalTime_1st = dTotal / divider;
            SCLogger.Log($"Effects_WcfClient.TryToReachServer - Connection trial no. {c} was SUCCESSFUL - leaving method" + Environment.NewLine +
              $"   Number of connection trials: {c}, total waittime: {dTotal}, waittime for 1 connection trial (average): {totalTime_1st}." );
            return;
          }
          catch
          {
            // do nothing
          }
          Thread.Sleep(5);
          c++;
        }
      }
      catch (Exception eMain)
      {
        throw new Exception("Effects_WcfClient.TryToReachServer error: ", eMain);
      }
    }

    //   Heartbeat: Verhindert, daß der Server immer wieder herunterfährt, wenn nur Lautstärkeregelung betrieben wird.
    private void HeartbeatIntervalPassed(object sender, System.Timers.ElapsedEventArgs e)
    {
      try
      {
        // A heartbeat is sent only if nothing went through ServerProxy in the last second. The
        // getter also reconnects when the proxy was dropped.
        if (DateTime.Now - _lastCallTime > ONE_SECOND)
        {
          ServerProxy.TestOp(HEARTBEAT);

          DateTime now = DateTime.Now;
          // These log statics are shared by all instances. The first heartbeat is logged at once,
          // and later gaps run 1 min, 1 h, 2 h, 4 h, 8 h, 16 h, then 24 h every time: after the
          // first log the interval jumps to one hour, then doubles on each log and is capped at
          // one day.
          if (_nextLogTimeHeartbeat < now)
          {
            _nextLogTimeHeartbeat = now + _heartbeatLogInterval;

            if (_heartbeatLogInterval < ONE_HOUR)
            {
              _heartbeatLogInterval = ONE_HOUR;
            }
            else if (_heartbeatLogInterval < ONE_DAY)
            {
              _heartbeatLogInterval += _heartbeatLogInterval;
              if (_heartbeatLogInterval > ONE_DAY)
                _heartbeatLogInterval = ONE_DAY;
            }

            SCLogger.Log($"Effects_WcfClient.HeartbeatIntervalPassed: Heartbeat sent (will be repeated at regular intervals, but only be logged again after this time: {_nextLogTimeHeartbeat - now}).");
          }
        }
      }
      catch (Exception eMain)
      {
        SCLogger.Log("Effects_WcfClient.HeartbeatIntervalPassed error: " + eMain.FullMessage_ForLog());

        // Only the outer exception type is tested. A failure raised inside StartClient arrives
        // wrapped, so it takes only the logging path and the timer keeps running.
        if (eMain is EndpointNotFoundException)
        {
          SCLogger.Log("Effects_WcfClient.HeartbeatIntervalPassed: Have received EndpointNotFoundException" + Environment.NewLine +
            "   - which means, that Effects server process is not any more reachable." + Environment.NewLine +
            "   Will finish heartbeat timer.");

          try
          {
            // Stopping the timer ends further heartbeats; CloseServerProcess still runs if this
            // cleanup throws.
            _timer.Enabled = false;
            _timer.Close();
            _timer = null;
          }
          catch (Exception eFinal)
          {
            SCLogger.Log($"Effects_WcfClient.HeartbeatIntervalPassed: Error finishing timer after {nameof(EndpointNotFoundException)} (server failure): {eFinal.FullMessage_ForLog()}.");
          }
          EffectsClientHelper.CloseServerProcess();
        }
      }
    }
    #endregion

  } // class
} // Hardware namespace
