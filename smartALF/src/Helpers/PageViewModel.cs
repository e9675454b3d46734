/*
 * Provides small state objects behind calibration steps and the ALF comparison elements.
 * EarSelectionState toggles the chosen side and writes it through to the global Settings.side. The
 * checkbox state classes flip Enm_CheckBox values and raise a plain Changed event.
 * AlfComparisonState instead implements INotifyPropertyChanged, so bindings can observe it; most
 * of its setters skip the notification when the value is unchanged, and a few update silently.
 * CalibrationPlaybackHandle pairs a normalization value with a Task a caller can await.
 */
using smartALF.Hardware;
using smartALF.Helpers;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using Path = System.IO.Path;
using Timer = System.Timers.Timer;

namespace smartALF.Helpers
{
    /// <summary>
    /// Both values are set once in the constructor and exposed get-only, so a caller can read
    /// Normalization and await PlaybackCompletion without either changing underneath it.
    /// </summary>
    public class CalibrationPlaybackHandle
    {
        public double Normalization { get; }
        public Task PlaybackCompletion { get; }

        public CalibrationPlaybackHandle(double normalization, Task playbackCompletion)
        {
            Normalization = normalization;
            PlaybackCompletion = playbackCompletion;
        }
    }

    public class EarSelectionState
    {
        public Enm_Side? SelectedSide { get; private set; } = null;

        public event EventHandler ChangedEarSelection;

        /// <summary>
        /// Works as a toggle: selecting the side already chosen clears the selection and sets
        /// Settings.side to Undefined, while selecting any other side replaces it. For example,
        /// Select(x) then Select(x) ends with SelectedSide null and IsOneEarChecked false, while
        /// Select(x) then Select(y) ends with y. The event fires on every call, including a clear.
        /// </summary>
        public void Select(Enm_Side side)
        {
            if (SelectedSide == side)
            {
                SelectedSide = null;
                Settings.side = Enm_Side.Undefined;
            }
            else
            {
                SelectedSide = side;
                Settings.side = side;
            }
            ChangedEarSelection?.Invoke(this, EventArgs.Empty);
        }

        public bool IsOneEarChecked => SelectedSide != null;
    }


    /// <summary>
    /// Tracks two independent checkboxes. Each toggle raises Changed so listeners can re-read
    /// AreBothChecked, which is true only when both are Checked.
    /// </summary>
    public class StepOneCheckBoxState
    {
        public Enm_CheckBox CheckBox1 { get; private set; } = Enm_CheckBox.NotChecked;
        public Enm_CheckBox CheckBox2 { get; private set; } = Enm_CheckBox.NotChecked;

        public event EventHandler Changed;

        public void ToggleFirst()
        {
            CheckBox1 = CheckBox1 == Enm_CheckBox.Checked ? Enm_CheckBox.NotChecked : Enm_CheckBox.Checked;
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public void ToggleSecond()
        {
            CheckBox2 = CheckBox2 == Enm_CheckBox.Checked ? Enm_CheckBox.NotChecked : Enm_CheckBox.Checked;
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public bool AreBothChecked => CheckBox1 == Enm_CheckBox.Checked && CheckBox2 == Enm_CheckBox.Checked;
    }

    public class StepTwoCheckBoxState
    {
        public Enm_CheckBox checkBox { get; private set; } = Enm_CheckBox.NotChecked;
        public double ProgressBarValue { get; private set; }

        public event EventHandler Changed;

        public void ToggleCheckBox()
        {
            checkBox = checkBox == Enm_CheckBox.Checked ? Enm_CheckBox.NotChecked : Enm_CheckBox.Checked;
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Stores the value without raising Changed, so listeners are not told about progress
        /// updates and must read ProgressBarValue themselves.
        /// </summary>
        public void SetProgressBarValue(double value)
        {
            ProgressBarValue = value;
        }

        public bool IsChecked => checkBox == Enm_CheckBox.Checked;
    }

    /// <summary>
    /// volume starts at 65. isCheckBoxChecked is a separate flag from checkBox: ToggleCheckBox and
    /// SetCheckBoxState change only checkBox, and SetIsCheckBoxChecked changes only
    /// isCheckBoxChecked, so the two can disagree.
    /// </summary>
    public class StepSixCommonState
    {
        public Enm_CheckBox checkBox { get; private set; } = Enm_CheckBox.NotChecked;
        public double volume { get; private set; } = 65;
        public string audiobook { get; private set; }
        public double ProgressBarValue { get; private set; }

        public event EventHandler Changed;
        public bool isCheckBoxChecked { get; private set; } = false;

        public void ToggleCheckBox()
        {
            checkBox = checkBox == Enm_CheckBox.Checked ? Enm_CheckBox.NotChecked : Enm_CheckBox.Checked;
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public void SetCheckBoxState(bool value)
        {
            checkBox = value ? Enm_CheckBox.Checked : Enm_CheckBox.NotChecked;
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public bool IsChecked => checkBox == Enm_CheckBox.Checked;

        /// <summary>
        /// Raises Changed only when the value differs exactly, so setting 65 on a fresh instance
        /// stays silent.
        /// </summary>
        public void SetVolume(double value)
        {
            if (volume == value) return;
            volume = value;
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public void SetProgressBarValue(double value)
        {
            ProgressBarValue = value;
        }

        /// <summary>
        /// Like SetProgressBarValue and SetIsCheckBoxChecked, this stores the value without raising
        /// Changed.
        /// </summary>
        public void SetAudiobook(string value)
        {
            audiobook = value;
        }

        public void SetIsCheckBoxChecked(bool value) 
        {
            isCheckBoxChecked = value; 
        }
    }

    /// <summary>
    /// Holds the state of one comparison element and is observable through PropertyChanged, which
    /// carries the name of the property the setter changed.
    /// </summary>
    public class AlfComparisonState : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public bool TimerElapsed;
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        // Fixe

        public string Frequency { get; }
        public string AnchorFrequency { get; }

        // Variabel

        public int LevelInKU { get; private set; }
        public string Name { get; private set; }
        

        public bool IsFirst { get; private set; } = false;
        public bool IsLast { get; private set; } = false;
        public double FrequencyDuration { get; private set; } // In Sekunden


        public bool IsPaused { get; private set; } = false;
        public bool IsPlaying { get; private set; } = false;
      

        public bool IsAdjusted { get; private set; } = false;
        public bool IsActive { get; private set; }
        public bool IsElementActive { get; private set; } = false;
        public bool IsDisabled { get; private set; } = false;

        public string ElementText { get; private set; }
        public string AnchorId { get; private set; }
        public bool IsReferenceElement { get; private set; } = false;
        /// <summary>
        /// Get-only and set in the constructor, so it stays fixed for the object's life, unlike
        /// IsReferenceElement, which SetIsReferenceElement can change later.
        /// </summary>
        public bool IsActualReferenceElement { get; } = false;
        public bool PlayLoop { get; private set; } = true;
        public double ProgressBarValue { get; private set; } = 0.0;
        public bool ProgressBarVisibility { get; private set; } = false;
        public int CountTo { get; private set; }
        public int counter { get; private set; } = 0;

        /// <summary>
        /// Name, ElementText and AnchorId all start as the frequency string. Only an exact,
        /// case-sensitive match with "Reference" sets both reference flags. IsFirst, IsLast,
        /// IsActive and the progress fields keep their defaults, and no notification is raised
        /// here.
        /// </summary>
        public AlfComparisonState(string frequency, int levelInKu, string anchorFrequency, double frequencyDuration, int countTo)
        {
            Frequency = frequency;
            LevelInKU = levelInKu;
            Name = frequency;
            ElementText = frequency;

            PlayLoop = true;
            IsDisabled = false;

            if (frequency == "Reference")
            {
                IsReferenceElement = true;
                IsActualReferenceElement = true;
            }
            else
            {
                IsReferenceElement = false;
                IsActualReferenceElement = false;
            }

            FrequencyDuration = frequencyDuration;
            IsElementActive = false;
            AnchorId = frequency;
            AnchorFrequency = anchorFrequency;
            CountTo = countTo;
        }

        /// <summary>
        /// Adds three gaps to the tone length. The gap is 200 ms below 200 Hz or above 8000 Hz and
        /// 100 ms otherwise; both bounds themselves fall in the 100 ms case. With FrequencyDuration
        /// 1.5 s, 1000 Hz gives 1500 + 300 = 1800 ms and 125 Hz gives 1500 + 600 = 2100 ms. The
        /// frequency comes from the argument, not from the Frequency string.
        /// </summary>
        public int GetTotalLengthMs(int frequencyHz)
        {
            int gapMilliseconds = (frequencyHz < 200 || frequencyHz > 8000) ? 200 : 100;
            int gapWithoutPauses = gapMilliseconds * 3; // 300 oder 600 ms gap
            return (FrequencyDuration * 1000).RoundToInt32() + gapWithoutPauses;
        }

        // Setter
        public void SetFrequencyDuration(double seconds)
        {
            // Changes under 1 ms are ignored: moving from 2.0 to 2.0005 keeps 2.0 and sends no
            // notification.
            if (Math.Abs(FrequencyDuration - seconds) < 0.001) return;
            FrequencyDuration = seconds;
            OnPropertyChanged(nameof(FrequencyDuration));
        }

        public void SetLevelInKU(int value)
        {
            if (LevelInKU == value) return;
            LevelInKU = value;
            OnPropertyChanged(nameof(LevelInKU));
        }

        public void SetName(string name)
        {
            if (Name == name) return;
            Name = name;
            OnPropertyChanged(nameof(Name));
        }

        /// <summary>
        /// Unlike the other notifying setters, this one notifies even when the value is unchanged,
        /// so every call reaches listeners.
        /// </summary>
        public void SetPlaying(bool value)
        {
            IsPlaying = value;
            OnPropertyChanged(nameof(IsPlaying));
        }

        public void SetAdjusted(bool value)
        {
            if (IsAdjusted == value) return;
            IsAdjusted = value;
            OnPropertyChanged(nameof(IsAdjusted));
        }

        public void SetIsElementActive(bool value)
        {
            if (IsElementActive == value) return;
            IsElementActive = value;
            OnPropertyChanged(nameof(IsElementActive));
        }

        public void SetIsDisabled(bool value)
        {
            if (IsDisabled == value) return;
            IsDisabled = value;
            OnPropertyChanged(nameof(IsDisabled));
        }

        public void SetElementText(string text)
        {
            if (ElementText == text) return;
            ElementText = text;
            OnPropertyChanged(nameof(ElementText));
        }

        public void SetAnchorID(string id)
        {
            if (AnchorId == id) return;
            AnchorId = id;
            OnPropertyChanged(nameof(AnchorId));
        }

        public void SetIsReferenceElement(bool value)
        {
            if (IsReferenceElement == value) return;
            IsReferenceElement = value;
            OnPropertyChanged(nameof(IsReferenceElement));
        }

        public void SetPlayLoop(bool value)
        {
            if (PlayLoop == value) return;
            PlayLoop = value;
            OnPropertyChanged(nameof(PlayLoop));
        }


        public void SetIsFirst(bool value)
        {
            if (IsFirst == value) return;
            IsFirst = value;
            OnPropertyChanged(nameof(IsFirst)); // UI-Indikatoren benötigen ggf. Benachrichtigung
        }

        public void SetIsLast(bool value)
        {
            if (IsLast == value) return;
            IsLast = value;
            OnPropertyChanged(nameof(IsLast));
        }

        /// <summary>
        /// The exact check catches identical values, and the tolerance then drops any change of
        /// 0.001 or less. Going from 0.500 to 0.5008 keeps 0.500 with no notification; the stored
        /// value only moves once the new value is more than 0.001 away from it.
        /// </summary>
        public void SetProgressBarValue(double value)
        {
            if (ProgressBarValue == value) return;
            if (Math.Abs(ProgressBarValue - value) > 0.001)
            {
                ProgressBarValue = value;
                OnPropertyChanged(nameof(ProgressBarValue));
            }
        }

        public void SetProgressBarVisibility(bool value)
        {
            if (ProgressBarVisibility == value) return;
            ProgressBarVisibility = value;
            OnPropertyChanged(nameof(ProgressBarVisibility));
        }

        public void SetIsActive(bool value)
        {
            if (IsActive == value) return;
            IsActive = value;
            OnPropertyChanged(nameof(IsActive));
        }

        /// <summary>
        /// TimerElapsed is a plain public field, so assigning it raises nothing. This method sends
        /// the notification under that name without touching the field, and listeners read whatever
        /// the field holds at that moment.
        /// </summary>
        public void OnTimerElapsed()
        {
            OnPropertyChanged(nameof(TimerElapsed));
        }

        /// <summary>
        /// Stores the flag with no PropertyChanged notification, as do SetCountTo and SetCounter
        /// below.
        /// </summary>
        public void SetIsPause(bool value)
        {
            IsPaused = value;
        }


        public void SetCountTo (int value) => CountTo = value;
        public void SetCounter(int value) => counter = value;
    }
}
