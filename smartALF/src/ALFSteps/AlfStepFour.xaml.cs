/*
 * Drives a wizard page that compares tones around anchor frequencies at three levels (15, 25 and
 * 35) for two frequency bands, expanded and reduced. PopulateCards builds one
 * AnchorComparisonCustomElement per anchor and level for each band. The inactive band's elements
 * wait in private parking StackPanels while the active band's elements sit in the Ku15/Ku25/Ku35
 * element lists, and FrequencyBandSwitch moves them between the two. Building and switching both
 * repoint the global Helpers.Settings frequencies and the shared step-four overlay, so ALFPage's
 * ExpandedModeToggleButton must match what the lists hold. The level checkboxes act as a
 * one-of-three choice, the repeats box pushes a count into the elements of both bands, and
 * GetResult reads adjusted and delivered tones back from them.
 */
using smartALF.CustomUserControl.ALFCustomControls;
using smartALF.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace smartALF.ALFSteps
{
	/// <summary>
	/// Interaction logic for ALFStepFour
	/// </summary>
	public partial class AlfStepFour : Page, IALFStep
	{
		/// <summary>
		/// CLR wrapper over ConnectedDevicesProperty, whose default is 0; the constructor sets
		/// DataContext to the page itself, so XAML bindings to ConnectedDevices resolve against
		/// this value.
		/// </summary>
		public int ConnectedDevices
		{
			get { return (int)GetValue(ConnectedDevicesProperty); }
			set { SetValue(ConnectedDevicesProperty, value); }
		}

		// Using a DependencyProperty as the backing store for ConnectedDevices.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty ConnectedDevicesProperty =
			DependencyProperty.Register("ConnectedDevices", typeof(int), typeof(AlfStepFour), new PropertyMetadata(0));

		/// <summary>
		/// The state list handed in by the constructor; the same reference is passed to every
		/// AnchorComparisonCustomElement that PopulateCards creates, so the elements of both bands
		/// share it.
		/// </summary>
		private List<AlfComparisonState> _allComparisonStates;
		// ReSharper disable once InconsistentNaming
		private readonly AlfComparisonCustomElement.DisablingGroup _elementDisablingGroup = new AlfComparisonCustomElement.DisablingGroup("ALFStep4");

		/// <summary>
		/// Parking panels for the expanded band, one per level. While the expanded band is shown,
		/// their children live in the Ku15/Ku25/Ku35 element lists and these panels stay empty.
		/// While the reduced band is shown, they hold the expanded elements so those elements keep
		/// their state across the switch.
		/// </summary>
		private StackPanel KU15_expanded = new StackPanel();
		private StackPanel KU25_expanded = new StackPanel();
		private StackPanel KU35_expanded = new StackPanel();

		/// <summary>
		/// Reduced-band counterparts of the panels above; they stay empty when ALFPage has no
		/// reduced anchors, because PopulateCards then builds nothing for that band.
		/// </summary>
		private StackPanel KU15_reduced = new StackPanel();
		private StackPanel KU25_reduced = new StackPanel();
		private StackPanel KU35_reduced = new StackPanel();

		/// <summary>
		/// Overlay grids handed to the elements of each band. FrequencyBandSwitch shows the one for
		/// the active band in the overlay and casts its children to
		/// AlfComparisonCustomElementOverlay while looking for the current element, so a child of
		/// any other type makes that loop throw.
		/// </summary>
		private Grid OverlayGrid_expanded = new Grid();
		private Grid OverlayGrid_reduced = new Grid();

		/// <summary>
		/// Constructor
		/// </summary>
		public AlfStepFour(List<AlfComparisonState> allStates)
		{
			// InitializeComponent must come first because every later line touches controls
			// declared in the XAML.
			InitializeComponent();
			// Filling the repeats box before PopulateCards lets PopulateCards read its
			// SelectedItem and apply it. The stored setting counts from 1 while the helper takes a
			// zero-based item index, so FrequencyRepeats 3 gives index 2, which the helper doubles
			// to combo position 4, the entry "3x".
			FillBlueDropDownMenu(FrequenciesTimeBox, new[] { "1x", "2x", "3x", "4x", "5x" }, (Properties.Settings.Default.FrequencyRepeats - 1));
			// The state list and DataContext are set before PopulateCards because every element it
			// builds receives the state list.
			_allComparisonStates = allStates;
			DataContext = this;
			PopulateCards();
			LocalizeStrings();
			// The repeats box and its label are shown only in expert mode; outside it the saved
			// repeat count still applies, because the box is filled and read either way.
			if (!Properties.Settings.Default.ExpertMode)
			{
				FrequenciesTimeBox.Visibility = Visibility.Collapsed;
				LabelDuration.Visibility = Visibility.Collapsed;
			}
			else
			{
				FrequenciesTimeBox.Visibility = Visibility.Visible;
				LabelDuration.Visibility = Visibility.Visible;
			}
			// The level checkboxes start hidden, and those for 15 and 35 also start disabled and
			// unchecked; only ExpertModeToggleButton_OnClick shows and enables them. Hidden rather
			// than Collapsed keeps their layout space reserved.
			Ku15CheckBox.IsEnabled = false;
			Ku35CheckBox.IsEnabled = false;
			Ku15CheckBox.IsChecked = false;
			Ku35CheckBox.IsChecked = false;

			Ku15CheckBox.Visibility = Visibility.Hidden;
			Ku35CheckBox.Visibility = Visibility.Hidden;
			Ku15Label.Visibility = Visibility.Hidden;
			Ku35Label.Visibility = Visibility.Hidden;

			Ku25CheckBox.Visibility = Visibility.Hidden;
			Ku25Label.Visibility = Visibility.Hidden;
		}

		/// <summary>
		/// Raised with the chosen string only when the user closes the repeats drop-down;
		/// SetSelectedTimeString applies a value without raising it.
		/// </summary>
		public event SelectedTimeStringChangedHandler SelectedTimeStringChanged;

		/// <summary>
		/// Sets every caption from the language tables. Each level's checkbox label and element
		/// label get the same text, so changing one table entry changes both captions.
		/// </summary>
		public void LocalizeStrings()
		{
			LabelStepFour.Content = AlfStepFourLanguage.optionAnchor.GetText();
			LabelCustomer.Text = AlfStepFourLanguage.CustomerFrequency.GetText();
			Ku25Label.Content = AlfStepFourLanguage.OptionMedium.GetText(); 
			Ku15Label.Content = AlfStepFourLanguage.OptionQuiet.GetText(); 
			Ku35Label.Content = AlfStepFourLanguage.OptionLoud.GetText(); 
			Ku25ElementLabel.Content = AlfStepFourLanguage.OptionMedium.GetText(); 
			Ku15ElementLabel.Content = AlfStepFourLanguage.OptionQuiet.GetText(); 
			Ku35ElementLabel.Content = AlfStepFourLanguage.OptionLoud.GetText(); 
			LabelExpert.Content = AlfPageLanguage.expandedMode.GetText();
			LabelDuration.Content = AlfStepFourLanguage.OptionSignalRepeats.GetText(); // "Signal repeats:";
			AttentionText.Text = AlfStepFourLanguage.titleAttention.GetText(); //"Attention! Carry out the alignment for each signal tone individually";
		}

		/// <summary>
		/// Rebuilds both bands from scratch. When anchor frequencies are not set, it returns
		/// without touching anything. Otherwise it empties every panel and the overlay, builds the
		/// expanded band and, if ALFPage has reduced anchors, the reduced band, points Settings
		/// back at the band the toggle selects, moves that band on screen and reapplies the repeat
		/// count. Any exception is rethrown wrapped with the method name.
		/// </summary>
		public void PopulateCards()
		{
			try
			{
				// Nothing is cleared on this path, so elements from an earlier call stay where
				// they are.
				if (!Helpers.Settings.AreAnchorFrequenciesSet)
				{
					return;
				}

				// Delete all Childrens
				KU15_expanded.Children.Clear();
				KU15_reduced.Children.Clear();

				KU25_expanded.Children.Clear();
				KU25_reduced.Children.Clear();

				KU35_expanded.Children.Clear();
				KU35_reduced.Children.Clear();

				// The visible lists are cleared as well, because after an earlier call they hold
				// one band's elements; otherwise FrequencyBandSwitch would add the new elements
				// beside the old ones.
				Ku15ElementList.Children.Clear();
				Ku25ElementList.Children.Clear();
				Ku35ElementList.Children.Clear();

				OverlayGrid_expanded.Children.Clear();
				OverlayGrid_reduced.Children.Clear();

				// The overlay content is cleared only when it is a Grid, and any other content is
				// left as is; AllReferenceElements on the same overlay is emptied right after.
				if (MainScreen._overlay._alfStepFourOverlay.ComparisonOverlayContentControl.Content is Grid contentGrid)
				{
					contentGrid.Children.Clear();
				}
				MainScreen._overlay._alfStepFourOverlay.AllReferenceElements.Clear();

				//Expanded
				Settings.Frequencies = ALFPage.Instance._frequencies_expanded;
				// Settings is global, so a band's anchor list can be read only after
				// Settings.Frequencies and SetAnchorFrequencies point at that band. The copy into
				// a new List is a snapshot, so the later reduced-band calls do not change the list
				// being iterated.
				Settings.SetAnchorFrequencies(ALFPage.Instance._anchors_expanded, ALFPage.Instance._available_frequencies_expanded);			
				var anchorList = new List<string>(Helpers.Settings.AnchorFrequencies);


				// One element per anchor and level; the first anchor gets no margin and each later
				// anchor a 20-unit top gap. Three anchors yield three elements in each of the
				// three panels, with top margins 0, 20 and 20. The first-anchor test compares
				// strings by value, so a repeat of the first anchor later in the list would also
				// get no margin.
				anchorList.ForEach((freq) =>
				{
					if (freq == anchorList.First())
					{
						KU25_expanded.Children.Add(new AnchorComparisonCustomElement(freq, 25, _elementDisablingGroup, OverlayGrid_expanded, _allComparisonStates));
						KU15_expanded.Children.Add(new AnchorComparisonCustomElement(freq, 15, _elementDisablingGroup, OverlayGrid_expanded, _allComparisonStates));
						KU35_expanded.Children.Add(new AnchorComparisonCustomElement(freq, 35, _elementDisablingGroup, OverlayGrid_expanded, _allComparisonStates));
					}
					else
					{
						KU15_expanded.Children.Add(new AnchorComparisonCustomElement(freq, 15, _elementDisablingGroup, OverlayGrid_expanded, _allComparisonStates)
						{
							Margin = new Thickness(0, 20, 0, 0)
						});
						KU25_expanded.Children.Add(new AnchorComparisonCustomElement(freq, 25, _elementDisablingGroup, OverlayGrid_expanded, _allComparisonStates)
						{
							Margin = new Thickness(0, 20, 0, 0)
						});
						KU35_expanded.Children.Add(new AnchorComparisonCustomElement(freq, 35, _elementDisablingGroup, OverlayGrid_expanded, _allComparisonStates)
						{
							Margin = new Thickness(0, 20, 0, 0)
						});
					}
				});

				//Reduced
				if (ALFPage.Instance._anchors_reduced != null)
				{
					// Reached only when ALFPage has reduced anchors; without them the reduced
					// panels and OverlayGrid_reduced stay empty. The same global Settings switch
					// as for the expanded band precedes the read.
					Settings.Frequencies = ALFPage.Instance._frequencies_reduced;
					Settings.SetAnchorFrequencies(ALFPage.Instance._anchors_reduced, ALFPage.Instance._available_frequencies_reduced);
					anchorList = new List<string>(Helpers.Settings.AnchorFrequencies);
					anchorList.ForEach((freq) =>
					{
						if (freq == anchorList.First())
						{
							KU15_reduced.Children.Add(new AnchorComparisonCustomElement(freq, 15, _elementDisablingGroup, OverlayGrid_reduced, _allComparisonStates));
							KU25_reduced.Children.Add(new AnchorComparisonCustomElement(freq, 25, _elementDisablingGroup, OverlayGrid_reduced, _allComparisonStates));
							KU35_reduced.Children.Add(new AnchorComparisonCustomElement(freq, 35, _elementDisablingGroup, OverlayGrid_reduced, _allComparisonStates));
						}
						else
						{
							KU15_reduced.Children.Add(new AnchorComparisonCustomElement(freq, 15, _elementDisablingGroup, OverlayGrid_reduced, _allComparisonStates)
							{
								Margin = new Thickness(0, 20, 0, 0)
							});
							KU25_reduced.Children.Add(new AnchorComparisonCustomElement(freq, 25, _elementDisablingGroup, OverlayGrid_reduced, _allComparisonStates)
							{
								Margin = new Thickness(0, 20, 0, 0)
							});
							KU35_reduced.Children.Add(new AnchorComparisonCustomElement(freq, 35, _elementDisablingGroup, OverlayGrid_reduced, _allComparisonStates)
							{
								Margin = new Thickness(0, 20, 0, 0)
							});
						}
					});
				}

				//for Initialization of currentElement
				if (ALFPage.Instance.ExpandedModeToggleButton.IsChecked ?? false)
				{
					// Settings still points at whichever band was built last, so it is reset here
					// to the band the toggle selects before anything later reads it.
					Settings.Frequencies = ALFPage.Instance._frequencies_expanded;
					Settings.SetAnchorFrequencies(ALFPage.Instance._anchors_expanded, ALFPage.Instance._available_frequencies_expanded);
				}
				else
				{
					Settings.Frequencies = ALFPage.Instance._frequencies_reduced;
					Settings.SetAnchorFrequencies(ALFPage.Instance._anchors_reduced, ALFPage.Instance._available_frequencies_reduced);
				}

				// Called with initialization left true, which moves the selected band's elements
				// from its parking panels into the visible lists and sets up the overlay.
				FrequencyBandSwitch();

				// Separator entries are ComboBoxItem objects, so the as-cast yields null for them
				// and for an empty selection, and the repeat count is then not reapplied.
				var selectedTime = FrequenciesTimeBox.SelectedItem as string;
				if (selectedTime != null)
				{
					SetTimeInternal(selectedTime);
				}

			}
			catch (Exception exception)
			{
				// The original exception is kept as the inner exception.
				throw new Exception("ALFStep4.PopulateCards error: ", exception);
			}
		}

		/// <summary>
		/// Pauses each playing tone in the visible lists by calling PauseButtonClick on every child
		/// whose state reports IsPlaying. Elements parked in the holding panels are not visited.
		/// Each list child must be an AnchorComparisonCustomElement and each grid child an
		/// AlfComparisonCustomElement, or the foreach cast throws.
		/// </summary>
		public void StopAll()
		{
			foreach (AnchorComparisonCustomElement element in Ku15ElementList.Children)
			{
				foreach (AlfComparisonCustomElement childrenElement in element.AlfComparisonCustomElementsGrid.Children)
				{
					if (childrenElement.State.IsPlaying)
					{
						childrenElement.PauseButtonClick();
					}
				}
			}
			foreach (AnchorComparisonCustomElement element in Ku25ElementList.Children)
			{
				foreach (AlfComparisonCustomElement childrenElement in element.AlfComparisonCustomElementsGrid.Children)
				{
					if (childrenElement.State.IsPlaying)
					{
						childrenElement.PauseButtonClick();
					}
				}
			}
			foreach (AnchorComparisonCustomElement element in Ku35ElementList.Children)
			{
				foreach (AlfComparisonCustomElement childrenElement in element.AlfComparisonCustomElementsGrid.Children)
				{
					if (childrenElement.State.IsPlaying)
					{
						childrenElement.PauseButtonClick();
					}
				}
			}
		}

		/// <summary>
		/// Puts the band selected by ExpandedModeToggleButton on screen. With initialization true,
		/// as PopulateCards calls it, the visible lists are expected to be empty and the selected
		/// band is moved in from its parking panels. With false, the visible lists are taken to
		/// hold the other band: they are parked and the selected band is moved in, so the toggle
		/// must already show the new state. Settings.AnchorFrequencies is not set here and must
		/// already describe the selected band.
		/// </summary>
		public void FrequencyBandSwitch(bool initialization = true)
		{
			bool expanded = (ALFPage.Instance.ExpandedModeToggleButton.IsChecked ?? false);
			// Does nothing when the level-25 list and both level-25 parking panels are empty,
			// which is the case when no elements have been built.
			if (!(Ku25ElementList.Children.Count == 0 && KU25_expanded.Children.Count == 0 && KU25_reduced.Children.Count == 0))
			{

				//initial setup (initialization is set to true for the constructor)
				if (initialization)
				{
					// In the expanded case SetCurrentElement is called once here, before the
					// overlay grid is swapped in, and again below after the swap, so the fill and
					// bind calls can run twice.
					if (expanded)
					{
						MoveAllChildren(KU15_expanded, Ku15ElementList);
						MoveAllChildren(KU25_expanded, Ku25ElementList);
						MoveAllChildren(KU35_expanded, Ku35ElementList);
						//Set The reference element current.
						if (MainScreen._overlay._alfStepFourOverlay.SetCurrentElement())
						{
							MainScreen._overlay._alfStepFourOverlay.AnchorFrequency_FillDropDownMenu();
							MainScreen._overlay._alfStepFourOverlay.VolumeBox_FillDropDownMenu();
							MainScreen._overlay._alfStepFourOverlay.BindReferenceProgressBar();
						}
					}
					else
					{
						MoveAllChildren(KU15_reduced, Ku15ElementList);
						MoveAllChildren(KU25_reduced, Ku25ElementList);
						MoveAllChildren(KU35_reduced, Ku35ElementList);
					}
					// The overlay shows the grid of the band just moved on screen. The drop-downs
					// and progress bar are then refilled only when SetCurrentElement returns true.
					MainScreen._overlay._alfStepFourOverlay.AlfComparisonCustomElementsOverlayGrid.Content = expanded ? OverlayGrid_expanded : OverlayGrid_reduced;

					//Set The reference element current.
					if (MainScreen._overlay._alfStepFourOverlay.SetCurrentElement())
					{
						MainScreen._overlay._alfStepFourOverlay.AnchorFrequency_FillDropDownMenu();
						MainScreen._overlay._alfStepFourOverlay.VolumeBox_FillDropDownMenu();
						MainScreen._overlay._alfStepFourOverlay.BindReferenceProgressBar();
					}
				}
				else
				{
					// Swap: when the toggle now says expanded, the lists held reduced elements, so
					// those go to the reduced panels before the expanded ones come in; the else
					// branch mirrors this. Moving the old elements out first keeps the two bands
					// from mixing in one list.
					if (expanded)
					{
						//Move current to reduced
						MoveAllChildren(Ku15ElementList, KU15_reduced);
						MoveAllChildren(Ku25ElementList, KU25_reduced);
						MoveAllChildren(Ku35ElementList, KU35_reduced);
						//Then move expanded to current
						MoveAllChildren(KU15_expanded, Ku15ElementList);
						MoveAllChildren(KU25_expanded, Ku25ElementList);
						MoveAllChildren(KU35_expanded, Ku35ElementList);
					}
					else
					{
						//Move current to expanded
						MoveAllChildren(Ku15ElementList, KU15_expanded);
						MoveAllChildren(Ku25ElementList, KU25_expanded);
						MoveAllChildren(Ku35ElementList, KU35_expanded);
						//Then move reduced to current
						MoveAllChildren(KU15_reduced, Ku15ElementList);
						MoveAllChildren(KU25_reduced, Ku25ElementList);
						MoveAllChildren(KU35_reduced, Ku35ElementList);
					}

					MainScreen._overlay._alfStepFourOverlay.AlfComparisonCustomElementsOverlayGrid.Content = expanded ? OverlayGrid_expanded : OverlayGrid_reduced;

					// Unlike the initialization path, the drop-downs and progress bar are refilled
					// here without a SetCurrentElement check.
					MainScreen._overlay._alfStepFourOverlay.AnchorFrequency_FillDropDownMenu();

					MainScreen._overlay._alfStepFourOverlay.VolumeBox_FillDropDownMenu();

					MainScreen._overlay._alfStepFourOverlay.BindReferenceProgressBar();

					//Set The reference element current.
					var overlayGrid = expanded ? OverlayGrid_expanded : OverlayGrid_reduced;
					// The current element becomes the first overlay child at level 25 on the first
					// anchor frequency that is not a reference element, and the progress bar is
					// bound again. If no child matches, SetCurrentElement is not called here.
					foreach (AlfComparisonCustomElementOverlay child in overlayGrid.Children)
					{
						// AnchorFrequencies is copied to a list and its first item taken for each
						// child tested; if it is empty while the grid has children, First throws.
						if (child.State.LevelInKU == 25
							&& child.State.AnchorFrequency == Helpers.Settings.AnchorFrequencies.ToList().First()
							&& !child.State.IsActualReferenceElement
							&& !child.State.IsReferenceElement
							)
						{
							MainScreen._overlay._alfStepFourOverlay.SetCurrentElement(child.State);
							MainScreen._overlay._alfStepFourOverlay.BindReferenceProgressBar();
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Moves children one at a time because a WPF element can have only one logical parent, so
		/// each must leave the source collection before it joins the target. Taking index 0 each
		/// round keeps the order: a source of a, b, c is appended to the target as a, b, c, after
		/// any children the target already has.
		/// </summary>
		private void MoveAllChildren(StackPanel from, StackPanel to)
		{
			while (from.Children.Count > 0)
			{
				var child = from.Children[0];
				from.Children.RemoveAt(0);
				to.Children.Add(child);
			}
		}

		/// <summary>
		/// Adds the items with a disabled, styled ComboBoxItem between each pair, so item i lands
		/// at combo position 2 × i, and the chosen index is doubled to match. Five items give nine
		/// entries, with separators at the odd positions. The last item is found by value, so an
		/// earlier item equal to it would also get no separator, and an empty array makes Last
		/// throw.
		/// </summary>
		private void FillBlueDropDownMenu(ComboBox comboBox, string[] items, int selectedIndex = 0)
		{
			// FindResource throws if whiteSeparatorStyle is not defined in the application
			// resources.
			Style stil = Application.Current.FindResource("whiteSeparatorStyle") as Style;
			var lastItem = items.Last();
			foreach (string item in items)
			{
				comboBox.Items.Add(item);
				if (!item.Equals(lastItem))
				{
					ComboBoxItem whiteSeparator = new ComboBoxItem()
					{
						Style = stil,
						IsEnabled = false,
					};
					comboBox.Items.Add(whiteSeparator);
				}
			}
			comboBox.SelectedIndex = 2 * selectedIndex;
		}

		/// <summary>
		/// Handles clicks on both the level-25 checkbox and its label, telling them apart by the
		/// sender's full type name. This handler can only turn the box on, never off. Checking it
		/// clears the 15 and 35 boxes, collapses their elements and selects the level-25 entry in
		/// the overlay's volume box, so the three boxes act as a single choice.
		/// </summary>
		public void Ku25CheckBox_OnClick(object sender, RoutedEventArgs e)
		{
			if (sender.GetType().ToString() == "System.Windows.Controls.Label")
			{
				if (!(Ku25CheckBox.IsChecked ?? false))
				{
					// Reached only when the box is unchecked, so the negation turns it on.
					Ku25CheckBox.IsChecked = !Ku25CheckBox.IsChecked;
					Ku25Element.Visibility = Ku25CheckBox.IsChecked ?? false ? Visibility.Visible : Visibility.Collapsed;
				}
			}
			else
			{
				// A CheckBox toggles itself before raising Click, so a click on an already checked
				// box arrives here unchecked and is set back to checked.
				if (!(Ku25CheckBox.IsChecked ?? false))
				{
					Ku25CheckBox.IsChecked = true;
				}
				Ku25Element.Visibility = Ku25CheckBox.IsChecked ?? false ? Visibility.Visible : Visibility.Collapsed;

			}
			// The other two boxes are cleared even when this one stays checked, so at most one
			// level is selected after any click.
			Ku15CheckBox.IsChecked = false;
			Ku35CheckBox.IsChecked = false;
			Ku35Element.Visibility = Ku35CheckBox.IsChecked ?? false ? Visibility.Visible : Visibility.Collapsed;
			Ku15Element.Visibility = Ku15CheckBox.IsChecked ?? false ? Visibility.Visible : Visibility.Collapsed;

			// Each volume item must be a ComboBoxItem with an int Tag, or the casts throw. The
			// first item tagged 25 is selected, and if none is tagged 25 the selection is left
			// unchanged.
			if (Ku25CheckBox.IsChecked ?? false)
			{
				for (int i = 0; i < MainScreen._overlay._alfStepFourOverlay.VolumeComboBox.Items.Count; i++)
				{
					if ((int)((ComboBoxItem)MainScreen._overlay._alfStepFourOverlay.VolumeComboBox.Items[i]).Tag == 25)
					{
						MainScreen._overlay._alfStepFourOverlay.VolumeComboBox.SelectedIndex = i;
						break;
					}
				}
			}

		}

		/// <summary>
		/// Same pattern as Ku25CheckBox_OnClick, for level 15: it only ever checks its own box,
		/// clears the other two and selects the volume item tagged 15.
		/// </summary>
		private void Ku15CheckBox_OnClick(object sender, RoutedEventArgs e)
		{
			if (sender.GetType().ToString() == "System.Windows.Controls.Label")
			{
				if (!(Ku15CheckBox.IsChecked ?? false))
				{
					Ku15CheckBox.IsChecked = !Ku15CheckBox.IsChecked;
					Ku15Element.Visibility = Ku15CheckBox.IsChecked ?? false ? Visibility.Visible : Visibility.Collapsed;
				}
			}
			else
			{
				if (!(Ku15CheckBox.IsChecked ?? false))
				{
					Ku15CheckBox.IsChecked = true;
				}
				Ku15Element.Visibility = Ku15CheckBox.IsChecked ?? false ? Visibility.Visible : Visibility.Collapsed;
			}
			Ku25CheckBox.IsChecked = false;
			Ku35CheckBox.IsChecked = false;
			Ku35Element.Visibility = Ku35CheckBox.IsChecked ?? false ? Visibility.Visible : Visibility.Collapsed;
			Ku25Element.Visibility = Ku25CheckBox.IsChecked ?? false ? Visibility.Visible : Visibility.Collapsed;

			if (Ku15CheckBox.IsChecked ?? false)
			{
				for (int i = 0; i < MainScreen._overlay._alfStepFourOverlay.VolumeComboBox.Items.Count; i++)
				{
					if ((int)((ComboBoxItem)MainScreen._overlay._alfStepFourOverlay.VolumeComboBox.Items[i]).Tag == 15)
					{
						MainScreen._overlay._alfStepFourOverlay.VolumeComboBox.SelectedIndex = i;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Same pattern as Ku25CheckBox_OnClick, for level 35: it only ever checks its own box,
		/// clears the other two and selects the volume item tagged 35.
		/// </summary>
		private void Ku35CheckBox_OnClick(object sender, RoutedEventArgs e)
		{
			if (sender.GetType().ToString() == "System.Windows.Controls.Label")
			{
				if (!(Ku35CheckBox.IsChecked ?? false))

				{
					Ku35CheckBox.IsChecked = !Ku35CheckBox.IsChecked;
					Ku35Element.Visibility = Ku35CheckBox.IsChecked ?? false ? Visibility.Visible : Visibility.Collapsed;
				}
			}
			else
			{
				if (!(Ku35CheckBox.IsChecked ?? false))
				{
					Ku35CheckBox.IsChecked = true;
				}
				Ku35Element.Visibility = Ku35CheckBox.IsChecked ?? false ? Visibility.Visible : Visibility.Collapsed;
			}
			Ku15CheckBox.IsChecked = false;
			Ku25CheckBox.IsChecked = false;
			Ku25Element.Visibility = Ku25CheckBox.IsChecked ?? false ? Visibility.Visible : Visibility.Collapsed;
			Ku15Element.Visibility = Ku15CheckBox.IsChecked ?? false ? Visibility.Visible : Visibility.Collapsed;

			if (Ku35CheckBox.IsChecked ?? false)
			{
				for (int i = 0; i < MainScreen._overlay._alfStepFourOverlay.VolumeComboBox.Items.Count; i++)
				{
					if ((int)((ComboBoxItem)MainScreen._overlay._alfStepFourOverlay.VolumeComboBox.Items[i]).Tag == 35)
					{
						MainScreen._overlay._alfStepFourOverlay.VolumeComboBox.SelectedIndex = i;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Turning expert mode on shows and enables all three level checkboxes. Turning it off
		/// hides and disables them, unchecks 15 and 35, collapses their elements, and forces level
		/// 25 checked and visible. The overlay's volume box is refilled in both cases, after the
		/// checkbox changes.
		/// </summary>
		private void ExpertModeToggleButton_OnClick(object sender, RoutedEventArgs e)
		{
			if (ExpertModeToggleButton.IsChecked.GetValueOrDefault())
			{
				//enable ku15, and ku35 checkbox
				Ku15CheckBox.IsEnabled = true;
				Ku35CheckBox.IsEnabled = true;

				Ku25CheckBox.IsEnabled = true;

				//sichtbar machen:
				Ku25CheckBox.Visibility = Visibility.Visible;
				Ku25Label.Visibility = Visibility.Visible;

				Ku15CheckBox.Visibility = Visibility.Visible;
				Ku35CheckBox.Visibility = Visibility.Visible;
				Ku15Label.Visibility = Visibility.Visible;
				Ku35Label.Visibility = Visibility.Visible;

				//fill up with DropDownMenu with the Level values:
				MainScreen._overlay._alfStepFourOverlay.VolumeBox_FillDropDownMenu();
			}
			else
			{
				//disable ku15, ku25, and ku35 checkbox
				Ku15CheckBox.IsEnabled = false;
				Ku35CheckBox.IsEnabled = false;
				Ku15CheckBox.IsChecked = false;
				Ku35CheckBox.IsChecked = false;

				Ku25CheckBox.IsEnabled = false;

				Ku25CheckBox.Visibility = Visibility.Hidden;
				Ku25Label.Visibility = Visibility.Hidden;

				Ku15CheckBox.Visibility = Visibility.Hidden;
				Ku35CheckBox.Visibility = Visibility.Hidden;
				Ku15Label.Visibility = Visibility.Hidden;
				Ku35Label.Visibility = Visibility.Hidden;

				Ku15CheckBox.IsChecked = false;
				Ku35CheckBox.IsChecked = false;
				Ku15Element.Visibility = Visibility.Collapsed;
				Ku35Element.Visibility = Visibility.Collapsed;

				// Leaving expert mode ends on level 25 whatever was chosen before, though the
				// overlay's volume selection is not moved to 25 here.
				Ku25CheckBox.IsChecked = true;
				Ku25Element.Visibility = Visibility.Visible;

				//fill up with DropDownMenu with the Level values:
				MainScreen._overlay._alfStepFourOverlay.VolumeBox_FillDropDownMenu();
			}
		}
		/// <summary>
		/// Applies the chosen repeats to this page first and then notifies listeners with the same
		/// string.
		/// </summary>
		private void FrequenciesTimeBox_OnDropDownClosed(object sender, EventArgs e)
		{
			var selectedTime = FrequenciesTimeBox.SelectedItem as string;
			SetTimeInternal(selectedTime);
			SelectedTimeStringChanged?.Invoke(selectedTime);
		}

		/// <summary>
		/// Turns a repeats label into a count. It starts at 2 and tests the digits 1 to 5 in order,
		/// each match overwriting the last, so the result is the highest of those digits present:
		/// "3x" gives 3, a label with none of them gives 2, and "31x" gives 3. The string must not
		/// be null, because Contains is called on it directly.
		/// </summary>
		private void SetTimeInternal(string selectedTime)
		{
			int repeats = 2;

			if (selectedTime.Contains("1"))
			{
				repeats = 1;
			}
			if (selectedTime.Contains("2"))
			{
				repeats = 2;
			}
			if (selectedTime.Contains("3"))
			{
				repeats = 3;
			}
			if (selectedTime.Contains("4"))
			{
				repeats = 4;
			}
			if (selectedTime.Contains("5"))
			{
				repeats = 5;
			}

			//Always set repeats to both band in background
			foreach (AnchorComparisonCustomElement element in Ku15ElementList.Children)
			{
				element.SetFrequencyRepeats(repeats);
			}
			foreach (AnchorComparisonCustomElement element in Ku25ElementList.Children)
			{
				element.SetFrequencyRepeats(repeats);
			}
			foreach (AnchorComparisonCustomElement element in Ku35ElementList.Children)
			{
				element.SetFrequencyRepeats(repeats);
			}

			// The toggle decides which parking panels hold the off-screen band: the reduced panels
			// when expanded is shown, the expanded panels otherwise. The on-screen band's parking
			// panels are empty after a switch, so they need no update.
			if (ALFPage.Instance.ExpandedModeToggleButton.IsChecked ?? false)
			{
				foreach (AnchorComparisonCustomElement element in KU15_reduced.Children)
				{
					element.SetFrequencyRepeats(repeats);
				}
				foreach (AnchorComparisonCustomElement element in KU25_reduced.Children)
				{
					element.SetFrequencyRepeats(repeats);
				}
				foreach (AnchorComparisonCustomElement element in KU35_reduced.Children)
				{
					element.SetFrequencyRepeats(repeats);
				}
			}
			else
			{
				foreach (AnchorComparisonCustomElement element in KU15_expanded.Children)
				{
					element.SetFrequencyRepeats(repeats);
				}
				foreach (AnchorComparisonCustomElement element in KU25_expanded.Children)
				{
					element.SetFrequencyRepeats(repeats);
				}
				foreach (AnchorComparisonCustomElement element in KU35_expanded.Children)
				{
					element.SetFrequencyRepeats(repeats);
				}
			}
		}

		/// <summary>
		/// Sets the repeats label from outside without raising SelectedTimeStringChanged, then
		/// applies the count to both bands. Errors, such as a null string reaching SetTimeInternal,
		/// are logged rather than thrown.
		/// </summary>
		public void SetSelectedTimeString(string selectedTime)
		{
			try
			{
				FrequenciesTimeBox.SelectedItem = selectedTime;
				SetTimeInternal(selectedTime);
			}
			catch (Exception ex)
			{
				ALFLogger.Log($"AlfStep4.SetSelectedTimeString error (\"{selectedTime}\"): " + ex.FullMessage_ForLog());
			}
		}

		/// <summary>
		/// Gives GetResult an empty collection for any list its branches left null; a non-null list
		/// is wrapped as a read-only view, not copied.
		/// </summary>
		private static System.Collections.ObjectModel.ReadOnlyCollection<ResultData_Step4_Part> AsReadOnlyOrEmpty(List<ResultData_Step4_Part> list)
		{
			return new System.Collections.ObjectModel.ReadOnlyCollection<ResultData_Step4_Part>(list ?? new List<ResultData_Step4_Part>());
		}

		/// <summary>
		/// Collects, for each band and level, one ResultData_Step4_Part per anchor element. Each
		/// part holds the element's anchor frequency, the texts of its adjusted tones and the texts
		/// of all its tones, leaving out the tone at the anchor frequency. With two frequency
		/// modes, the lists ending in _KU15 take the expanded band and those ending in _KU25 the
		/// reduced band, read from the visible lists or the parking panels depending on which band
		/// is on screen.
		/// </summary>
		public ResultData_Step4 GetResult()
		{
			try
			{
				List<ResultData_Step4_Part> ku15DataList_KU15 = null;
				List<ResultData_Step4_Part> ku25DataList_KU15 = null;
				List<ResultData_Step4_Part> ku35DataList_KU15 = null;

				List<ResultData_Step4_Part> ku15DataList_KU25 = null;
				List<ResultData_Step4_Part> ku25DataList_KU25 = null;
				List<ResultData_Step4_Part> ku35DataList_KU25 = null;

				if (ALFPage.Instance._hasTwoFrequencyModes)
				{
					// Expanded on screen: the visible lists hold the expanded band, and the
					// reduced band sits in its parking panels.
					if (ALFPage.Instance.ExpandedModeToggleButton.IsChecked ?? false)
					{
						ku15DataList_KU15 = new List<ResultData_Step4_Part > ();
						foreach (AnchorComparisonCustomElement element in Ku15ElementList.Children)
						{
							var adjusted = new List<string>();
							var delivered = new List<string>();
							// Example: an element whose grid holds tones at the anchor, at f1 and
							// at f2, with only f2 adjusted, gives delivered = [f1 text, f2 text]
							// and adjusted = [f2 text].
							foreach (AlfComparisonCustomElement childrenElement in element.AlfComparisonCustomElementsGrid.Children)
							{
								// The anchor tone itself is left out of both lists.
								if (childrenElement.State.Frequency != element.AnchorFrequency)
								{
									if (childrenElement.State.IsAdjusted)
									{
										adjusted.Add(childrenElement.State.ElementText);
									}
									delivered.Add(childrenElement.State.ElementText);
								}
							}
							ku15DataList_KU15.Add(new ResultData_Step4_Part(element.AnchorFrequency, new System.Collections.ObjectModel.ReadOnlyCollection<string>(adjusted), new System.Collections.ObjectModel.ReadOnlyCollection<string>(delivered)));
						}

						ku25DataList_KU15 = new List<ResultData_Step4_Part>();
						foreach (AnchorComparisonCustomElement element in Ku25ElementList.Children)
						{
							var adjusted = new List<string>();
							var delivered = new List<string>();

							foreach (AlfComparisonCustomElement childrenElement in element.AlfComparisonCustomElementsGrid.Children)
							{
								if (childrenElement.State.Frequency != element.AnchorFrequency)
								{
									delivered.Add(childrenElement.State.ElementText);
									if (childrenElement.State.IsAdjusted)
									{
										adjusted.Add(childrenElement.State.ElementText);
									}
								}
							}
							ku25DataList_KU15.Add(new ResultData_Step4_Part(element.AnchorFrequency, new System.Collections.ObjectModel.ReadOnlyCollection<string>(adjusted), new System.Collections.ObjectModel.ReadOnlyCollection<string>(delivered)));
						}

						ku35DataList_KU15 = new List<ResultData_Step4_Part>();
						foreach (AnchorComparisonCustomElement element in Ku35ElementList.Children)
						{
							var adjusted = new List<string>();
							var delivered = new List<string>();

							foreach (AlfComparisonCustomElement childrenElement in element.AlfComparisonCustomElementsGrid.Children)
							{
								if (childrenElement.State.Frequency != element.AnchorFrequency)
								{
									delivered.Add(childrenElement.State.ElementText);
									if (childrenElement.State.IsAdjusted)
									{
										adjusted.Add(childrenElement.State.ElementText);
									}
								}
							}
							ku35DataList_KU15.Add(new ResultData_Step4_Part(element.AnchorFrequency, new System.Collections.ObjectModel.ReadOnlyCollection<string>(adjusted), new System.Collections.ObjectModel.ReadOnlyCollection<string>(delivered)));
						}

						// The reduced band is read from its parking panels into the lists ending
						// in _KU25.
						if (ALFPage.Instance._hasTwoFrequencyModes)
						{
							//KU25:
							ku15DataList_KU25 = new List<ResultData_Step4_Part>();
							foreach (AnchorComparisonCustomElement element in KU15_reduced.Children)
							{
								var adjusted = new List<string>();
								var delivered = new List<string>();
								foreach (AlfComparisonCustomElement childrenElement in element.AlfComparisonCustomElementsGrid.Children)
								{
									if (childrenElement.State.Frequency != element.AnchorFrequency)
									{
										delivered.Add(childrenElement.State.ElementText);
										if (childrenElement.State.IsAdjusted)
										{
											adjusted.Add(childrenElement.State.ElementText);
										}
									}
								}
								ku15DataList_KU25.Add(new ResultData_Step4_Part(element.AnchorFrequency, new System.Collections.ObjectModel.ReadOnlyCollection<string>(adjusted), new System.Collections.ObjectModel.ReadOnlyCollection<string>(delivered)));
							}

							ku25DataList_KU25 = new List<ResultData_Step4_Part>();
							foreach (AnchorComparisonCustomElement element in KU25_reduced.Children)
							{
								var adjusted = new List<string>();
								var delivered = new List<string>();

								foreach (AlfComparisonCustomElement childrenElement in element.AlfComparisonCustomElementsGrid.Children)
								{
									if (childrenElement.State.Frequency != element.AnchorFrequency)
									{
										delivered.Add(childrenElement.State.ElementText);
										if (childrenElement.State.IsAdjusted)
										{
											adjusted.Add(childrenElement.State.ElementText);
										}
									}
								}
								ku25DataList_KU25.Add(new ResultData_Step4_Part(element.AnchorFrequency, new System.Collections.ObjectModel.ReadOnlyCollection<string>(adjusted), new System.Collections.ObjectModel.ReadOnlyCollection<string>(delivered)));
							}

							ku35DataList_KU25 = new List<ResultData_Step4_Part>();
							foreach (AnchorComparisonCustomElement element in KU35_reduced.Children)
							{
								var adjusted = new List<string>();
								var delivered = new List<string>();

								foreach (AlfComparisonCustomElement childrenElement in element.AlfComparisonCustomElementsGrid.Children)
								{
									if (childrenElement.State.Frequency != element.AnchorFrequency)
									{
										delivered.Add(childrenElement.State.ElementText);
										if (childrenElement.State.IsAdjusted)
										{
											adjusted.Add(childrenElement.State.ElementText);
										}
									}
								}
								ku35DataList_KU25.Add(new ResultData_Step4_Part(element.AnchorFrequency, new System.Collections.ObjectModel.ReadOnlyCollection<string>(adjusted), new System.Collections.ObjectModel.ReadOnlyCollection<string>(delivered)));
							}
						}
					}
					else
					{
						// Reduced on screen: the expanded band is read from its parking panels
						// here, and the reduced band from the visible lists below.
						ku15DataList_KU15 = new List<ResultData_Step4_Part>();
						foreach (AnchorComparisonCustomElement element in KU15_expanded.Children)
						{
							var adjusted = new List<string>();
							var delivered = new List<string>();
							foreach (AlfComparisonCustomElement childrenElement in element.AlfComparisonCustomElementsGrid.Children)
							{
								if (childrenElement.State.Frequency != element.AnchorFrequency)
								{
									delivered.Add(childrenElement.State.ElementText);
									if (childrenElement.State.IsAdjusted)
									{
										adjusted.Add(childrenElement.State.ElementText);
									}
								}
							}
							ku15DataList_KU15.Add(new ResultData_Step4_Part(element.AnchorFrequency, new System.Collections.ObjectModel.ReadOnlyCollection<string>(adjusted), new System.Collections.ObjectModel.ReadOnlyCollection<string>(delivered)));
						}

						ku25DataList_KU15 = new List<ResultData_Step4_Part>();
						foreach (AnchorComparisonCustomElement element in KU25_expanded.Children)
						{
							var adjusted = new List<string>();
							var delivered = new List<string>();

							foreach (AlfComparisonCustomElement childrenElement in element.AlfComparisonCustomElementsGrid.Children)
							{
								if (childrenElement.State.Frequency != element.AnchorFrequency)
								{
									delivered.Add(childrenElement.State.ElementText);
									if (childrenElement.State.IsAdjusted)
									{
										adjusted.Add(childrenElement.State.ElementText);
									}
								}
							}
							ku25DataList_KU15.Add(new ResultData_Step4_Part(element.AnchorFrequency, new System.Collections.ObjectModel.ReadOnlyCollection<string>(adjusted), new System.Collections.ObjectModel.ReadOnlyCollection<string>(delivered)));
						}

						ku35DataList_KU15 = new List<ResultData_Step4_Part>();
						foreach (AnchorComparisonCustomElement element in KU35_expanded.Children)
						{
							var adjusted = new List<string>();
							var delivered = new List<string>();

							foreach (AlfComparisonCustomElement childrenElement in element.AlfComparisonCustomElementsGrid.Children)
							{
								if (childrenElement.State.Frequency != element.AnchorFrequency)
								{
									delivered.Add(childrenElement.State.ElementText);
									if (childrenElement.State.IsAdjusted)
									{
										adjusted.Add(childrenElement.State.ElementText);
									}
								}
							}
							ku35DataList_KU15.Add(new ResultData_Step4_Part(element.AnchorFrequency, new System.Collections.ObjectModel.ReadOnlyCollection<string>(adjusted), new System.Collections.ObjectModel.ReadOnlyCollection<string>(delivered)));
						}

						if (ALFPage.Instance._hasTwoFrequencyModes)
						{
							//KU25:
							ku15DataList_KU25 = new List<ResultData_Step4_Part>();
							foreach (AnchorComparisonCustomElement element in Ku15ElementList.Children)
							{
								var adjusted = new List<string>();
								var delivered = new List<string>();
								foreach (AlfComparisonCustomElement childrenElement in element.AlfComparisonCustomElementsGrid.Children)
								{
									if (childrenElement.State.Frequency != element.AnchorFrequency)
									{
										delivered.Add(childrenElement.State.ElementText);
										if (childrenElement.State.IsAdjusted)
										{
											adjusted.Add(childrenElement.State.ElementText);
										}
									}
								}
								ku15DataList_KU25.Add(new ResultData_Step4_Part(element.AnchorFrequency, new System.Collections.ObjectModel.ReadOnlyCollection<string>(adjusted), new System.Collections.ObjectModel.ReadOnlyCollection<string>(delivered)));
							}

							ku25DataList_KU25 = new List<ResultData_Step4_Part>();
							foreach (AnchorComparisonCustomElement element in Ku25ElementList.Children)
							{
								var adjusted = new List<string>();
								var delivered = new List<string>();

								foreach (AlfComparisonCustomElement childrenElement in element.AlfComparisonCustomElementsGrid.Children)
								{
									if (childrenElement.State.Frequency != element.AnchorFrequency)
									{
										delivered.Add(childrenElement.State.ElementText);
										if (childrenElement.State.IsAdjusted)
										{
											adjusted.Add(childrenElement.State.ElementText);
										}
									}
								}
								ku25DataList_KU25.Add(new ResultData_Step4_Part(element.AnchorFrequency, new System.Collections.ObjectModel.ReadOnlyCollection<string>(adjusted), new System.Collections.ObjectModel.ReadOnlyCollection<string>(delivered)));
							}

							ku35DataList_KU25 = new List<ResultData_Step4_Part>();
							foreach (AnchorComparisonCustomElement element in Ku35ElementList.Children)
							{
								var adjusted = new List<string>();
								var delivered = new List<string>();

								foreach (AlfComparisonCustomElement childrenElement in element.AlfComparisonCustomElementsGrid.Children)
								{
									if (childrenElement.State.Frequency != element.AnchorFrequency)
									{
										delivered.Add(childrenElement.State.ElementText);
										if (childrenElement.State.IsAdjusted)
										{
											adjusted.Add(childrenElement.State.ElementText);
										}
									}
								}
								ku35DataList_KU25.Add(new ResultData_Step4_Part(element.AnchorFrequency, new System.Collections.ObjectModel.ReadOnlyCollection<string>(adjusted), new System.Collections.ObjectModel.ReadOnlyCollection<string>(delivered)));
							}
						}
					}
				}
				else
				{
					// With a single frequency mode, only the visible lists are collected; the
					// lists ending in _KU25 stay null and come out empty.
					ku15DataList_KU15 = new List<ResultData_Step4_Part>();
					foreach (AnchorComparisonCustomElement element in Ku15ElementList.Children)
					{
						var adjusted = new List<string>();
						var delivered = new List<string>();
						foreach (AlfComparisonCustomElement childrenElement in element.AlfComparisonCustomElementsGrid.Children)
						{
							if (childrenElement.State.Frequency != element.AnchorFrequency)
							{
								delivered.Add(childrenElement.State.ElementText);
								if (childrenElement.State.IsAdjusted)
								{
									adjusted.Add(childrenElement.State.ElementText);
								}
							}
						}
						ku15DataList_KU15.Add(new ResultData_Step4_Part(element.AnchorFrequency, new System.Collections.ObjectModel.ReadOnlyCollection<string>(adjusted), new System.Collections.ObjectModel.ReadOnlyCollection<string>(delivered)));
					}

					ku25DataList_KU15 = new List<ResultData_Step4_Part>();
					foreach (AnchorComparisonCustomElement element in Ku25ElementList.Children)
					{
						var adjusted = new List<string>();
						var delivered = new List<string>();

						foreach (AlfComparisonCustomElement childrenElement in element.AlfComparisonCustomElementsGrid.Children)
						{
							if (childrenElement.State.Frequency != element.AnchorFrequency)
							{
								delivered.Add(childrenElement.State.ElementText);
								if (childrenElement.State.IsAdjusted)
								{
									adjusted.Add(childrenElement.State.ElementText);
								}
							}
						}
						ku25DataList_KU15.Add(new ResultData_Step4_Part(element.AnchorFrequency, new System.Collections.ObjectModel.ReadOnlyCollection<string>(adjusted), new System.Collections.ObjectModel.ReadOnlyCollection<string>(delivered)));
					}

					ku35DataList_KU15 = new List<ResultData_Step4_Part>();
					foreach (AnchorComparisonCustomElement element in Ku35ElementList.Children)
					{
						var adjusted = new List<string>();
						var delivered = new List<string>();

						foreach (AlfComparisonCustomElement childrenElement in element.AlfComparisonCustomElementsGrid.Children)
						{
							if (childrenElement.State.Frequency != element.AnchorFrequency)
							{
								delivered.Add(childrenElement.State.ElementText);
								if (childrenElement.State.IsAdjusted)
								{
									adjusted.Add(childrenElement.State.ElementText);
								}
							}
						}
						ku35DataList_KU15.Add(new ResultData_Step4_Part(element.AnchorFrequency, new System.Collections.ObjectModel.ReadOnlyCollection<string>(adjusted), new System.Collections.ObjectModel.ReadOnlyCollection<string>(delivered)));
					}

				}

				// The repeats label is cast straight from SelectedItem, so null passes through,
				// while a non-string selection would throw. Null lists become empty collections.
				return new ResultData_Step4((string)FrequenciesTimeBox.SelectedItem, AsReadOnlyOrEmpty(ku15DataList_KU15), AsReadOnlyOrEmpty(ku25DataList_KU15), AsReadOnlyOrEmpty(ku35DataList_KU15),  
					AsReadOnlyOrEmpty(ku15DataList_KU25), AsReadOnlyOrEmpty(ku25DataList_KU25), AsReadOnlyOrEmpty(ku35DataList_KU25));
			}
			catch (Exception ex)
			{
				// Rethrown with the method name, keeping the failure as the inner exception.
				throw new Exception("ALFStep4.GetResult error: ", ex);
			}

		}

		/// <summary>
		/// Plain get and set over _isActive, which starts false until a caller sets it.
		/// </summary>
		public bool IsActive
		{
			get { return _isActive; }
			set { _isActive = value; }
		}

		private bool _isActive;
	}
}
