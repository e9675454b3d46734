/*
 * Tags each log message with an "EarTrumpet: " prefix and hands it to SCLogger.
 */
using CalvaNor.Base;
using System;
using System.Collections.Concurrent;

namespace CalvaNor.EarTrumpet
{
	public static class EarTrumpetLogger
   {
		public static void Log(String message)
      {
         // A null message still logs the bare prefix, since C# concatenation treats null as empty.
         SCLogger.Log("EarTrumpet: " + message);
      }
	}



}
