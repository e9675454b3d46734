/*
 * Defines data-contract types that carry the outcome of applying effect settings to soundcards,
 * plus extensions that judge and describe them. An EffectsSoundcard needs a non-empty Id and a
 * non-blank name. A SetEffectsSingleResult records one value's outcome for an optional soundcard.
 * SetEffectsResult bundles a step, the non-null single results and an optional global error, and
 * fixes FullySuccessful at construction by calling IsSuccessful on each result. Each composite
 * Describe builds its text by calling the Describe of its parts.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace CalvaNor.Base
{
  [DataContract]
  public class EffectsSoundcard
  {
    public EffectsSoundcard(string name, Guid id)
    {
      try
      {
        if (string.IsNullOrWhiteSpace(name))
        {
          throw new ArgumentNullException("name");
        }
        // An empty Guid is also rejected with ArgumentNullException; both checks are rethrown
        // wrapped in a plain Exception.
        if (id == Guid.Empty)
        {
          throw new ArgumentNullException("id");
        }

        Name = name;
        Id = id;
      }
      catch (Exception e)
      {
        throw new Exception("EffectsSoundcard.Constructor error: ", e);
      }
    }



    public string Describe()
    {
      string name = string.Format("\"{0}\"", Name);
      string magic = string.Format("({0})", Id);
      // Gives the quoted name followed by the Guid in parentheses.
      return string.Format("{0} {1}", name, magic);
    }



    public override string ToString()
    {
      return "EffectsSoundcard [" + Describe() + "]";
    }

    public override bool Equals(object obj)
    {
      EffectsSoundcard o = obj as EffectsSoundcard;
      if (o == null)
      {
        return false;
      }

      // it must be the same magic ID
      if (o.Id != Id)
      {
        return false;
      }

      // and the same name (name cannot be null, see Constructor)
      if (!string.Equals(Name, o.Name, StringComparison.InvariantCultureIgnoreCase))
      {
        return false;
      }

      // all tests successful
      return true;
    }

    public override int GetHashCode()
    {
      // Uses the same invariant case-insensitive comparer as Equals, so two cards that compare
      // equal also get the same hash.
      int hash1 = null == Name ? 0 : StringComparer.InvariantCultureIgnoreCase.GetHashCode(Name);
      int hash2 = Id.GetHashCode();
      return hash1 + hash2;
    }



    [DataMember]
    public readonly string Name;
    [DataMember]
    public readonly Guid Id;
  }

  //// ################################################################################

  [DataContract]
  public class SetEffectsSingleResult
  {
    public SetEffectsSingleResult(Enm_EffectsValueType valueType, Enm_OpResultType operationResult, string description, EffectsSoundcard soundcard)
    {
      ValueType = valueType;
      OperationResult = operationResult;
      Description = description;
      Soundcard = soundcard;
    }



    public string Describe()
    {
      string scDscr = null;
      if (Soundcard != null)
      {
        scDscr = " for soundcard " + Soundcard.Describe();
      }

      string desc = null;
      if (!string.IsNullOrWhiteSpace(Description))
      {
        // A description shorter than 50 characters stays on the result line; a longer one starts a
        // new line indented by three spaces.
        if (Description.Length < 50)
        {
          desc = " " + Description;
        }
        else
        {
          desc = Environment.NewLine + "   " + Description;
        }
      }

      // For a result of OK__value_changed_as_wished without a soundcard, the text is "Setting
      // value" plus the value type, then a new line with "   -> OK - value changed as wished".
      return string.Format("Setting value {0}{1}{2}   -> {3}{4}", ValueType, scDscr, Environment.NewLine, EffectsExtensions.Describe(OperationResult), desc);
    }


    #region Datamembers

    [DataMember]
    public readonly Enm_EffectsValueType ValueType;
    [DataMember]
    public readonly Enm_OpResultType OperationResult;
    [DataMember]
    public readonly string Description;
    [DataMember]
    public readonly EffectsSoundcard Soundcard;

    #endregion
  }

  //// ################################################################################

  [DataContract]
  public class SetEffectsResult
  {
    public SetEffectsResult(Enm_Step step, System.Collections.Generic.IList<SetEffectsSingleResult> singleResults, string globalError)
    {
      try
      {
        Step = step;

        #region Parameter sanity

        if (singleResults == null)
        {
          singleResults = new SetEffectsSingleResult[0];
        }

        // avoid nulls
        singleResults = singleResults.Where(sr => sr != null).ToArray();

        // Wraps the filtered array, so SingleResults holds no null entries.
        SingleResults = new System.Collections.ObjectModel.ReadOnlyCollection<SetEffectsSingleResult>(singleResults);

        if (string.IsNullOrWhiteSpace(globalError))
        {
          globalError = null;
        }

        GlobalError = globalError;

        #endregion

        // True only with no global error and every single result passing IsSuccessful; an empty
        // list with no error counts as success.
        FullySuccessful = string.IsNullOrWhiteSpace(GlobalError)
          && !SingleResults.Where(sr => !sr.IsSuccessful()).Any();
      }
      catch (Exception e)
      {
        // A failure above is stored in GlobalError instead of escaping; FullySuccessful then keeps
        // its default false, and SingleResults may be unset, which Describe tolerates because the
        // results extension returns null for null.
        string message = "SetEffectsResult.Constructor error: " + SoundcardBaseExtensions.FullMessage_ForUI(e);

        if (string.IsNullOrWhiteSpace(GlobalError))
        {
          GlobalError = message;
        }
        else
        {
          GlobalError = GlobalError + Environment.NewLine + "##########" + Environment.NewLine + message;
        }
      }
    }



    public string Describe()
    {
      string fullOKstate = FullySuccessful ? "successful" : "with error or problems";
      string issueState = string.IsNullOrWhiteSpace(GlobalError) ? null : "   Error in whole operation: " + GlobalError + Environment.NewLine;
      string dscrOfResults = SingleResults.Describe();

      return string.Format("SetEffects results of step {0}: {1}{2}{3}Results of single operations:{4}   {5}", Step, fullOKstate, Environment.NewLine,
        issueState, Environment.NewLine, dscrOfResults);
    }



    #region Datamembers

    [DataMember]
    public readonly Enm_Step Step;

    [DataMember]
    public readonly System.Collections.ObjectModel.ReadOnlyCollection<SetEffectsSingleResult> SingleResults;

    [DataMember]
    public readonly bool FullySuccessful;

    [DataMember]
    public readonly string GlobalError;

    #endregion
  }

  // ################################################################################

  public static class EffectsExtensions
  {
    /// <summary>
    /// Only the three listed OK values count as success; a null result and every other value count
    /// as failure.
    /// </summary>
    public static bool IsSuccessful(this SetEffectsSingleResult result)
    {
      if (result == null)
      {
        return false;
      }

      // we know some OK cases
      if (result.OperationResult == Enm_OpResultType.OK__nothing_to_do__value_does_not_exist ||
        result.OperationResult == Enm_OpResultType.OK__nothing_to_do__value_is_already_at_correct_value ||
        result.OperationResult == Enm_OpResultType.OK__value_changed_as_wished)
      {
        return true;
      }

      // anything else counts as bad
      return false;
    }



    public static string Describe(this System.Collections.Generic.ICollection<EffectsSoundcard> soundcards)
    {
      int n = 0;
      if (soundcards != null)
      {
        n = soundcards.Count;
      }

      // A null collection and an empty one both give "0 soundcards"; null entries are printed as
      // "-".
      if (n < 1)
      {
        return "0 soundcards";
      }

      string scDscr = string.Join("; ", soundcards.Select(sc => (sc == null) ? "-" : sc.Describe()));
      return string.Format("{0} soundcards: {1}", n, scDscr);
    }



    public static string Describe(this Enm_OpResultType resultType)
    {
      // Double underscores are replaced before single ones, e.g.
      // OK__nothing_to_do__value_does_not_exist becomes "OK - nothing to do - value does not
      // exist".
      return resultType.ToString().Replace("__", " - ").Replace('_', ' ');
    }



    public static string Describe(this System.Collections.Generic.IEnumerable<SetEffectsSingleResult> results)
    {
      if (results == null)
      {
        return null;
      }

      // Null entries are skipped, and the entries are separated by a new line plus one space.
      return string.Join(Environment.NewLine + " ", results.Where(res => res != null).Select(res => res.Describe()));
    }
  }
}
