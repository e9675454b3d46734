using smartALF.Helpers;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace smartALF.Hardware
{

  /// <summary>
  /// Holds all searches of one search job: the first one and every copy a search forks for a
  /// further candidate.
  /// </summary>
  public class FTDISearchGroup
  {
    private readonly List<FTDISearch> _searches = new List<FTDISearch>();

    /// <summary>
    /// Creates a search of this group. Without template it is the group's first search, and it is
    /// started here with step 1 A in its own task; with template it is a copy of the template,
    /// which the caller starts at the step it needs.
    /// </summary>
    public FTDISearch GetNewSearch(FTDISearch template, string purpose)
    {
      FTDISearch search = template == null ? new FTDISearch(this, purpose) : new FTDISearch(template, purpose);
      lock (_searches)
      {
        _searches.Add(search);
      }
      if (template == null)
      {
        search.SetTask(Task.Run(search.Search_Step_1_A));
      }
      return search;
    }

    /// <summary>Waits until every search of the group has ended, also those forked meanwhile.</summary>
    internal async Task<FTDISearch[]> WaitForAll()
    {
      while (true)
      {
        FTDISearch[] searches;
        lock (_searches)
        {
          searches = _searches.ToArray();
        }
        // A forked search gets its task just after it was created.
        if (searches.Any(search => search.Task == null))
        {
          await Task.Delay(10).ConfigureAwait(false);
          continue;
        }
        await Task.WhenAll(searches.Select(search => search.Task)).ConfigureAwait(false);
        lock (_searches)
        {
          if (_searches.Count == searches.Length)
          {
            return searches;
          }
        }
      }
    }
  }

  public static class FTDISearchHelper
  {
    /// <summary>
    /// Searches the smartALF hardware (FTDI chip and soundcard on one USB hub) and returns the
    /// searches that found all of it. Throws if none did.
    /// </summary>
    public static async Task<FTDISearch[]> FindFTDI()
    {
      try
      {
        FTDISearchGroup group = new FTDISearchGroup();
        group.GetNewSearch(null, "search for smartALF hardware");
        FTDISearch[] searches = await group.WaitForAll().ConfigureAwait(false);

        List<FTDISearch> successful = new List<FTDISearch>();
        foreach (FTDISearch search in searches)
        {
          try
          {
            search.TestForSuccess();
            successful.Add(search);
          }
          catch (Exception ex)
          {
            ALFLogger.Log($"FTDISearchHelper.FindFTDI: Search No. {search.Number} failed: {ex.Message}");
          }
        }
        if (successful.Count == 0)
        {
          throw new Exception("smartALF hardware was not found:" + Environment.NewLine + string.Join(Environment.NewLine, searches.Select(search => search.ToString())));
        }
        return successful.ToArray();
      }
      catch (Exception ex)
      {
        throw new Exception("FTDISearchHelper.FindFTDI error: ", ex);
      }
    }
  }
}
