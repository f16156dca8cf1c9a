/*
 * Builds a model check step by step through a chain of wizard pages, each named by a string id and
 * created on demand by GeneratePage. Every page's Continue event lands in pg_Continue. It reads
 * the answer on the page being left and turns it into wizard state (check mode, discipline,
 * include or exclude) or into Filter objects. Those filters go both into the check under
 * construction and into that page's AddedFilters, after which pg_Continue builds the next page and
 * starts a slide. NextPage_TransitionComplete ends each slide; GoBack and StartOver replay pages
 * kept in the build history, and GoBack also removes the filters the replayed page had added. The
 * START page must be continued first, because that is where the check every later filter is bound
 * to is created.
 */
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using static JALRANIX.BIT.ModelChecker.API.Enums;
using JALRANIX.BIT.ModelChecker.API.Localization;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace JALRANIX.BIT.ModelChecker.Core.Wizard
{
    /// <summary>
    /// View model for the check-building wizard: it owns the page sequence, the check being built
    /// and the history used to step back. CurrentPage and NextPage raise property changes through
    /// OnPropertyChanged, so a bound view can follow them.
    /// </summary>
    public class WizardVM : NotifyBase
    {
        #region Delegates

        /// <summary>
        /// Signature for Cancel; the wizard passes itself so a host can tell which instance asked
        /// to close.
        /// </summary>
        public delegate void CancelDelegate(WizardVM sender);

        /// <summary>
        /// Signature for ForceCommandRequery, which is raised after each finished page transition.
        /// </summary>
        public delegate void ForceCommandRequeryDelegate(WizardVM sender);

        /// <summary>
        /// Signature for WizardComplete; constructedCheck is the wizard's own _buildingCheck
        /// instance as filled in by Finish.
        /// </summary>
        public delegate void WizardCompleteDelegate(WizardVM sender, Check constructedCheck);

        #endregion

        #region Private Fields

        /// <summary>
        /// Branch chosen on S100. It decides which category group the ELEMENT page presets and
        /// which options MODEL offers. It changes only when S100 is continued with an option that
        /// carries AnswerArgs, so it keeps its value across StartOver.
        /// </summary>
        private WizardEnums.S100PageOptions _checkMode = WizardEnums.S100PageOptions.ElementCheck;
        /// <summary>
        /// Discipline picked on E001. ELEMENT reads it only in ElementCheck mode, and MODEL reads
        /// it to add the structural-type option. All, the default, leaves ELEMENT without a preset
        /// group.
        /// </summary>
        private WizardEnums.CategoryOptions _disciplineFilter = WizardEnums.CategoryOptions.All;
        /// <summary>
        /// Answer from the FILTER page: true makes later filters use Operators.And, false
        /// Operators.Not. Pages reached without visiting FILTER, such as those on the M240 branch,
        /// use whatever value it holds, which is true by default.
        /// </summary>
        private bool _includeMode = true;

        /// <summary>
        /// Backing field for CurrentPage.
        /// </summary>
        private OptionPageVM _current;
        /// <summary>
        /// Check under construction. It is created when START is continued and set back to null
        /// when a slide back to START completes. GetFilterForPage and GetInstanceFilter bind new
        /// filters to it, so they need it to be non-null.
        /// </summary>
        private Check _buildingCheck;
        /// <summary>
        /// Pages left by moving forward, oldest first; once the wizard has advanced, the first
        /// entry is the START page. GoBack takes the last entry and StartOver reuses the first.
        /// </summary>
        private readonly List<OptionPageVM> _buildHistory = new List<OptionPageVM>();
        /// <summary>
        /// Incoming page during a slide; null when no transition is running.
        /// </summary>
        private OptionPageVM _next;
        /// <summary>
        /// Raised for about 1.5 seconds by the Ctrl+Alt+Shift continue gesture in pg_Continue.
        /// </summary>
        private bool _showWizardVan;
        /// <summary>
        /// Timer that switches ShowWizardVan back off; it is replaced each time the flag is turned
        /// on.
        /// </summary>
        private Timer _vanTimer;

        #endregion

        #region Events

        /// <summary>
        /// Raised by Finish with the completed check.
        /// </summary>
        public event WizardCompleteDelegate WizardComplete;

        /// <summary>
        /// Raised by CancelWizard; the wizard itself resets no state when it fires.
        /// </summary>
        public event CancelDelegate Cancel;

        /// <summary>
        /// Raised after each page transition completes, once CurrentPage already holds the new
        /// page.
        /// </summary>
        public event ForceCommandRequeryDelegate ForceCommandRequery;

        #endregion

        #region Constructors

        /// <summary>
        /// Starts on a fresh START page. No check exists until that page is continued, and the
        /// history stays empty until then.
        /// </summary>
        public WizardVM()
        {
            // GeneratePage has already subscribed this page's Continue to pg_Continue, so
            // answering it drives the rest of the wizard.
            CurrentPage = GeneratePage("START");
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Page currently shown. The setter skips the notification when the same instance is
        /// assigned again.
        /// </summary>
        public OptionPageVM CurrentPage
        {
            get => _current;
            set
            {
                if (_current == value) return;
                _current = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Page sliding in. pg_Continue, GoBack and StartOver set it, and
        /// NextPage_TransitionComplete clears it.
        /// </summary>
        public OptionPageVM NextPage
        {
            get => _next;
            set
            {
                if (_next == value) return;
                _next = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Flag switched on by the Ctrl+Alt+Shift gesture and switched off again by a 1.5 second
        /// timer.
        /// </summary>
        public bool ShowWizardVan
        {
            get => _showWizardVan;
            set
            {
                if (_showWizardVan == value) return;
                _showWizardVan = value;
                OnPropertyChanged();

                // Only switching the flag on arms a timer; switching it off, as the timer handler
                // does, stops here.
                if (value == false) return;
                // Any earlier timer is stopped and disposed first, so only the newest timer clears
                // the flag, counted from the latest switch-on.
                if (_vanTimer != null)
                {
                    _vanTimer.Stop();
                    _vanTimer.Dispose();
                }
                // Interval of 1500 ms; Elapsed runs _vanTimer_Elapsed, which sets the flag back to
                // false.
                _vanTimer = new Timer(1500);
                _vanTimer.Elapsed += _vanTimer_Elapsed;
                _vanTimer.Start();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Steps back one page: the last history entry is shown again, and every filter it added
        /// when it was continued is removed from the check. Example: continuing ELEMENT with two
        /// ticked items adds two filters and pushes ELEMENT onto the history. GoBack from E110 then
        /// removes those two filters and slides ELEMENT back in. Nothing happens while the history
        /// is empty.
        /// </summary>
        public void GoBack()
        {
            var back = _buildHistory.LastOrDefault();
            if (back == null) return;

            // AddedFilters is how each page remembers what pg_Continue appended on its behalf.
            // Removal is by object, so these must be the same Filter instances that were added to
            // the check.
            foreach (Filter fil in back.AddedFilters)
            {
                _buildingCheck.Filters.Remove(fil);
            }
            // The page leaves the history here, before the slide. If it is continued again,
            // pg_Continue pushes it back.
            _buildHistory.Remove(back);

            // The returning page starts one page width to the left; with FullWidth 800 the margin
            // is (-800, 0, 800, 0). pg_Continue uses the mirror image for forward moves.
            back.Margin = new Thickness(CurrentPage.FullWidth * -1, 0, CurrentPage.FullWidth, 0);
            NextPage = back;
            NextPage.FullWidth = CurrentPage.FullWidth;
            // The handler detaches itself in NextPage_TransitionComplete, so every transition
            // subscribes afresh.
            NextPage.TransitionComplete += NextPage_TransitionComplete;
            // Both pages slide with the second argument false, the value used for backward moves;
            // forward moves in pg_Continue pass true.
            CurrentPage.Swipe(true, false);
            NextPage.Swipe(false, false);
        }

        /// <summary>
        /// Returns to the first history entry, the START page. The check and the history are not
        /// cleared here but in NextPage_TransitionComplete, once START has slid in. Nothing happens
        /// while the wizard is still on its first page.
        /// </summary>
        public void StartOver()
        {
            var start = _buildHistory.FirstOrDefault();
            if (start == null) return;

            start.Margin = new Thickness(CurrentPage.FullWidth * -1, 0, CurrentPage.FullWidth, 0);
            start.FullWidth = CurrentPage.FullWidth;
            NextPage = start;
            NextPage.TransitionComplete += NextPage_TransitionComplete;
            CurrentPage.Swipe(true, false);
            NextPage.Swipe(false, false);
        }

        /// <summary>
        /// Completes the wizard only when the current page is the DONE page; otherwise it returns
        /// without raising anything. The texts the user edited on that page overwrite the check's
        /// name, description and failure message. The check is marked required and checked before
        /// listeners receive it.
        /// </summary>
        public void Finish()
        {
            if (!(CurrentPage is PageDone page)) return;
            _buildingCheck.Name = page.Name;
            _buildingCheck.Description = page.Description;
            _buildingCheck.FailureMessage = page.FailText;
            _buildingCheck.IsRequired = true;
            _buildingCheck.IsChecked = true;

            // The check is handed over as is; the wizard keeps its own reference and history until
            // a later transition to START clears them.
            WizardComplete?.Invoke(this, _buildingCheck);
        }

        /// <summary>
        /// Only raises Cancel; page, history and check state are left as they are.
        /// </summary>
        public void CancelWizard()
        {
            Cancel?.Invoke(this);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Handler for every page's Continue event. It switches on CurrentPage rather than sender,
        /// so it expects the page that continues to be the one on screen. First it turns the answer
        /// on that page into wizard state or filters. Then it builds the page named by nextPageId,
        /// passes continueArgs into it, pushes the current page onto the history and starts the
        /// forward slide.
        /// </summary>
        private void pg_Continue(OptionPageVM sender, string nextPageId, object continueArgs)
        {
            switch (CurrentPage.PageId)
            {
                case "START":

                    // ReSharper disable once IntroduceOptionalParameters.Local
                    _buildingCheck = new Check(null);
                    // A built check: the DONE page and the runner tell it by this type.
                    _buildingCheck.CheckType = CheckTypes.UserBuilt;
                    // Each START option carries a ResultConditions value (Exists, None, Count or
                    // List) in AnswerArgs, and that value becomes the check's ResultCondition.
                    _buildingCheck.ResultCondition = (ResultConditions)((PageQuestions)CurrentPage).SelectedOption.AnswerArgs;
                    break;

                case "S100":
                    // The coordination option has no AnswerArgs; it leads to M240 and leaves
                    // _checkMode as it was.
                    if (((PageQuestions)CurrentPage).SelectedOption.AnswerArgs == null) break;
                    _checkMode = (WizardEnums.S100PageOptions)((PageQuestions)CurrentPage).SelectedOption.AnswerArgs;
                    break;

                // Coordination checks are built entirely from this one answer. GetFilterForPage
                // returns one or two filters and also sets the check's name and description, which
                // the DONE page then shows.
                case "M240":
                    {
                        var page = CurrentPage as PageQuestions;
                        var filters = GetFilterForPage(page);
                        // Each filter goes both into the check and into the page's AddedFilters,
                        // so GoBack can remove exactly these.
                        filters.ForEach(x => _buildingCheck.Filters.Add(x));
                        CurrentPage.AddedFilters.AddRange(filters);
                        break;
                    }

                // One filter per ticked category; an empty selection adds nothing.
                case "ELEMENT":
                    {
                        var filters = GetFilterForPage(CurrentPage);
                        filters.ForEach(x => _buildingCheck.Filters.Add(x));
                        CurrentPage.AddedFilters.AddRange(filters);
                        break;
                    }

                // The cast assumes E001 is a question page whose selected option carries a
                // CategoryOptions value, as GeneratePage builds it.
                case "E001":
                    _disciplineFilter = (WizardEnums.CategoryOptions)((PageQuestions)CurrentPage).SelectedOption.AnswerArgs;
                    break;

                case "FILTER":
                    // Applies to every filter created after this point. When REPEAT leads back
                    // here, the new answer affects only filters created later, not those already
                    // on the check.
                    _includeMode = (bool)((PageQuestions)CurrentPage).SelectedOption.AnswerArgs;
                    break;

                // Options that carry GenerateInstanceFilter true add an instance-only filter right
                // away; the parameter and family-name options carry false and add nothing here.
                case "MODEL":
                    if (!((PageQuestions)CurrentPage).SelectedOption.GenerateInstanceFilter) break;
                    {
                        var fil = GetInstanceFilter();
                        _buildingCheck.Filters.Add(fil);
                        CurrentPage.AddedFilters.Add(fil);
                        break;
                    }

                // An AnswerArgs of true (the option leading to FILTER) adds nothing. False, the
                // option that goes straight to DONE, adds the instance filter before finishing.
                case "E110":
                    if ((bool)((PageQuestions)CurrentPage).SelectedOption.AnswerArgs) break;
                    {
                        var fil = GetInstanceFilter();
                        _buildingCheck.Filters.Add(fil);
                        CurrentPage.AddedFilters.Add(fil);
                        break;
                    }

                // A parameter marked user defined gets no filter here. That filter is left to the
                // USER DEFINED case, which builds it from its source page.
                case "E210":
                    {
                        if (!(CurrentPage is PageParameter pg) || pg.UserDefined) break;
                        var fil = GetFilterForPage(pg)[0];
                        _buildingCheck.Filters.Add(fil);
                        CurrentPage.AddedFilters.Add(fil);
                        break;
                    }
                // Each of these pages yields exactly one filter, taken as element [0].
                case "E240":
                case "E250":
                case "E300":
                case "E320":
                case "E340":
                case "E350":
                case "E400":
                    {
                        var fil = GetFilterForPage(CurrentPage)[0];
                        _buildingCheck.Filters.Add(fil);
                        CurrentPage.AddedFilters.Add(fil);
                        break;
                    }
                // Same rule as E210: a user-defined level comparison is left to the USER DEFINED
                // case.
                case "E330":
                    {
                        if (!(CurrentPage is PageLevel pg) || pg.UserDefined) break;
                        var fil = GetFilterForPage(CurrentPage)[0];
                        _buildingCheck.Filters.Add(fil);
                        CurrentPage.AddedFilters.Add(fil);
                        break;
                    }
                // Same rule as E210: a user-defined name comparison is left to the USER DEFINED
                // case.
                case "NAME":
                    {
                        if (!(CurrentPage is PageName pg) || pg.UserDefined) break;
                        var fil = GetFilterForPage(CurrentPage)[0];
                        _buildingCheck.Filters.Add(fil);
                        CurrentPage.AddedFilters.Add(fil);
                        break;
                    }

                // Builds the filter the source page would have made, then marks it user defined
                // and fills its title, default value and validation from this page. First throws
                // InvalidOperationException when no parameter type is checked, so one must always
                // be ticked.
                case "USER DEFINED":
                    {
                        if (!(CurrentPage is PageUserDefined pg)) break;
                        var fil = GetFilterForPage(pg.SourcePage)[0];
                        fil.FieldIsUserDefined = true;
                        fil.FieldTitle = pg.FieldName;
                        fil.Value = pg.DefaultValue;
                        fil.Validation = (ValidationTypes)pg.ParameterTypes.First(x => x.IsChecked).Id;

                        _buildingCheck.Filters.Add(fil);
                        CurrentPage.AddedFilters.Add(fil);
                        break;
                    }
                // Finish raises WizardComplete, and the code below still runs to build the page
                // named by nextPageId.
                case "DONE":
                    Finish();
                    break;
            }

            // False only when leaving E110 through its false answer. Thanks to the short-circuit,
            // the cast runs only for E110, since other pages need not be PageQuestions. The flag
            // is read only by GeneratePage's REPEAT case.
            var addRepeat = CurrentPage.PageId != "E110" || (bool)((PageQuestions)CurrentPage).SelectedOption.AnswerArgs;
            var next = GeneratePage(nextPageId, addRepeat);
            // GeneratePage returns null for ids it has no case for. The wizard then stays on the
            // current page, and neither history nor NextPage changes.
            if (next == null) return;

            // continueArgs is an optional payload from the page. Each kind matters only when the
            // next page has the matching type, and any other combination is ignored.
            if (continueArgs != null)
            {
                // A Room or Space choice is passed to every option of the next question page; the
                // E310 and E400 texts are built with a <RoomOrSpace> placeholder.
                if (continueArgs is WizardEnums.RoomSpaceOptions)
                {
                    var roomOrSpace = (WizardEnums.RoomSpaceOptions)continueArgs;
                    if (next is PageQuestions p)
                    {
                        foreach (Option op in p.Options)
                        {
                            op.SetRoomOrSpace(roomOrSpace);
                        }
                    }
                }
                else if (continueArgs is NamingArgs)
                {
                    // NamingArgs tells the NAME page which object type it names and whether it
                    // compares the number instead of the name. GetFilterForPage's NAME case turns
                    // these into Category and Property. Example: E310's number option carries
                    // IsNumber true and Room, which gives Category Room and Property "Number".
                    var args = continueArgs as NamingArgs;
                    if (next is PageName pg)
                    {
                        pg.IsNumber = args.IsNumber;
                        pg.ObjectType = args.ObjectType;
                    }
                }
                else if (continueArgs is OptionPageVM)
                {
                    // A page passed as payload becomes the source of the USER DEFINED page, and
                    // that page's filter is later built from it.
                    var source = continueArgs as OptionPageVM;
                    if (next is PageUserDefined us)
                    {
                        us.SetSourcePage(source);
                    }
                }
            }

            // Forward move: the new page starts one width to the right; FullWidth 800 gives margin
            // (800, 0, -800, 0). It slides in as the current page slides out.
            next.Margin = new Thickness(CurrentPage.FullWidth, 0, CurrentPage.FullWidth * -1, 0);
            next.FullWidth = CurrentPage.FullWidth;
            // Pushed before the slide, so GoBack and StartOver can find it. The page keeps its
            // Continue subscription for when it is shown again.
            _buildHistory.Add(CurrentPage);
            NextPage = next;
            NextPage.TransitionComplete += NextPage_TransitionComplete;
            CurrentPage.Swipe(true, true);
            NextPage.Swipe(false, true);

            // Holding Ctrl, Alt and Shift together while continuing turns on ShowWizardVan; either
            // the left or the right key of each pair counts.
            if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                    {
                        ShowWizardVan = true;
                    }
                }
            }
        }

        /// <summary>
        /// Ends a slide. It unsubscribes so the page can take part in a later transition, promotes
        /// the page to CurrentPage and clears NextPage. Arriving at START, by GoBack or StartOver,
        /// discards the check and the history so the next pass begins from scratch.
        /// ForceCommandRequery listeners are notified last, after CurrentPage has changed.
        /// </summary>
        private void NextPage_TransitionComplete(OptionPageVM sender)
        {
            sender.TransitionComplete -= NextPage_TransitionComplete;
            if (sender.PageId == "START")
            {
                _buildingCheck = null;
                _buildHistory.Clear();
            }
            CurrentPage = sender;
            NextPage = null;
            ForceCommandRequery?.Invoke(this);
        }

        /// <summary>
        /// Factory for every page, keyed by page id; the NextPageId of each option or page defines
        /// the wizard's graph. It reads wizard state when a page is created, so ELEMENT and MODEL
        /// reflect the S100 and E001 answers given before them. Unknown ids return null. Each page
        /// it returns is subscribed to pg_Continue once.
        /// </summary>
        private OptionPageVM GeneratePage([Localizable(false)]string pageId, bool showFilterOnRepeat = true)
        {
            OptionPageVM pg = null;
            switch (pageId)
            {
                case "START":
                    // START offers the four result conditions, and all of them lead to S100.
                    pg = new PageQuestions
                    {
                        PageId = "START",
                        Options =
                        {
                            new Option
                            {
                                NextPageId = "S100",
                                AnswerArgs = ResultConditions.Exists,
                                ButtonImage = GetButtonImage("Start_Matching"),
                                PrimaryText = MCResources.Wizard_Pages_Start_Matching_PrimaryText,
                                DescriptionText = string.Empty
                            },
                            new Option
                            {
                                NextPageId = "S100",
                                AnswerArgs = ResultConditions.None,
                                ButtonImage = GetButtonImage("Start_NotFound"),
                                PrimaryText = MCResources.Wizard_Pages_Start_NoMatching_PrimaryText,
                                DescriptionText = string.Empty
                            },
                            new Option
                            {
                                NextPageId = "S100",
                                AnswerArgs = ResultConditions.Count,
                                ButtonImage = GetButtonImage("Start_Count"),
                                PrimaryText = MCResources.Wizard_Pages_Start_Count_PrimaryText,
                                DescriptionText = string.Empty
                            },
                            new Option
                            {
                                NextPageId = "S100",
                                AnswerArgs = ResultConditions.List,
                                ButtonImage = GetButtonImage("Start_List"),
                                PrimaryText = MCResources.Wizard_Pages_Start_List_PrimaryText,
                                DescriptionText = string.Empty
                            }
                        }
                    };
                    break;

                case "S100":
                    // S100 picks the kind of check. ElementCheck goes through the discipline
                    // choice on E001; Annotative, Datum and Views go straight to ELEMENT;
                    // coordination goes to M240.
                    pg = new PageQuestions
                    {
                        PageId = "S100",
                        Options =
                        {
                            new Option
                            {
                                NextPageId = "E001",
                                AnswerArgs = WizardEnums.S100PageOptions.ElementCheck,
                                ButtonImage = GetButtonImage("Start_Elem"),
                                PrimaryText = MCResources.Wizard_Pages_S100_Element_PrimaryText,
                                DescriptionText = MCResources.Wizard_Pages_S100_Element_Description
                            },
                            new Option
                            {
                                NextPageId = "ELEMENT",
                                AnswerArgs = WizardEnums.S100PageOptions.Annotative,
                                ButtonImage = GetButtonImage("Start_Anno"),
                                PrimaryText = MCResources.Wizard_Pages_S100_Annotative_PrimaryText,
                                DescriptionText = MCResources.Wizard_Pages_S100_Annotative_Description
                            },
                            new Option
                            {
                                NextPageId = "ELEMENT",
                                AnswerArgs = WizardEnums.S100PageOptions.Datum,
                                ButtonImage = GetButtonImage("Start_Datum"),
                                PrimaryText = MCResources.Wizard_Pages_S100_Datum_PrimaryText,
                                DescriptionText = MCResources.Wizard_Pages_S100_Datum_Description
                            },
                            new Option
                            {
                                NextPageId = "ELEMENT",
                                AnswerArgs = WizardEnums.S100PageOptions.Views,
                                ButtonImage = GetButtonImage("Start_View"),
                                PrimaryText = MCResources.Wizard_Pages_S100_Views_PrimaryText,
                                DescriptionText = MCResources.Wizard_Pages_S100_Views_Description
                            },
                            new Option
                            {
                                NextPageId = "M240",
                                PrimaryText = MCResources.Wizard_Pages_M100_Coordination_PrimaryText,
                                ButtonImage = GetButtonImage("M100_Coord"),
                                DescriptionText = MCResources.Wizard_Pages_M100_Coordination_Description
                            }
                        }
                    };
                    break;

                case "M240":
                    // Every coordination answer leads straight to DONE; GetFilterForPage maps each
                    // one to a preset filter set.
                    pg = new PageQuestions
                    {
                        PageId = "M240",
                        Options =
                        {
                            new Option
                            {
                                NextPageId = "DONE",
                                AnswerArgs = WizardEnums.CoordinationOptions.Duplicate,
                                ButtonImage = GetButtonImage("M240_Duplicate"),
                                PrimaryText = MCResources.Wizard_Pages_M240_Duplicate_PrimaryText,
                                DescriptionText = MCResources.Wizard_Pages_All_InCurrentAndLinkedModels_Description
                            },
                            new Option
                            {
                                NextPageId = "DONE",
                                AnswerArgs = WizardEnums.CoordinationOptions.GenericModel,
                                ButtonImage = GetButtonImage("M240_Generic"),
                                PrimaryText = MCResources.Wizard_Pages_M240_GenericModels_PrimaryText,
                                DescriptionText = MCResources.Wizard_Pages_All_InCurrentAndLinkedModels_Description
                            },
                            new Option
                            {
                                NextPageId = "DONE",
                                AnswerArgs = WizardEnums.CoordinationOptions.ModelGroup,
                                ButtonImage = GetButtonImage("M240_Groups"),
                                PrimaryText = MCResources.Wizard_Pages_M240_ModelGroups_PrimaryText,
                                DescriptionText = MCResources.Wizard_Pages_All_InCurrentAndLinkedModels_Description
                            },
                            new Option
                            {
                                NextPageId = "DONE",
                                AnswerArgs = WizardEnums.CoordinationOptions.InPlace,
                                ButtonImage = GetButtonImage("M240_InPlace"),
                                PrimaryText = MCResources.Wizard_Pages_M240_InPlace_PrimaryText,
                                DescriptionText = MCResources.Wizard_Pages_All_InCurrentAndLinkedModels_Description
                            },
                            new Option
                            {
                                NextPageId = "DONE",
                                AnswerArgs = WizardEnums.CoordinationOptions.Mass,
                                ButtonImage = GetButtonImage("M240_Mass"),
                                PrimaryText = MCResources.Wizard_Pages_M240_Mass_PrimaryText,
                                DescriptionText = MCResources.Wizard_Pages_All_InCurrentAndLinkedModels_Description
                            }
                        }
                    };
                    break;

                case "ELEMENT":
                    // ELEMENT is a list of categories leading to E110. SelectedFilter presets
                    // which group is shown, based on _checkMode and, in ElementCheck mode,
                    // _disciplineFilter.
                    var elementPage = new PageListSelect
                    {
                        PageId = "ELEMENT",
                        NextPageId = "E110"
                    };
                    switch (_checkMode)
                    {
                        case WizardEnums.S100PageOptions.Annotative:
                            elementPage.SelectedFilter = WizardEnums.CategoryFilters.Annotative;
                            break;
                        case WizardEnums.S100PageOptions.Datum:
                            elementPage.SelectedFilter = WizardEnums.CategoryFilters.Datum;
                            break;
                        case WizardEnums.S100PageOptions.ElementCheck:
                            // Discipline All has no case here, so SelectedFilter keeps its
                            // default.
                            switch (_disciplineFilter)
                            {
                                case WizardEnums.CategoryOptions.Architectural:
                                    elementPage.SelectedFilter = WizardEnums.CategoryFilters.Architectural;
                                    break;
                                case WizardEnums.CategoryOptions.MEP:
                                    elementPage.SelectedFilter = WizardEnums.CategoryFilters.MEP;
                                    break;
                                case WizardEnums.CategoryOptions.Structural:
                                    elementPage.SelectedFilter = WizardEnums.CategoryFilters.Structural;
                                    break;
                            }
                            break;
                        case WizardEnums.S100PageOptions.Views:
                            elementPage.SelectedFilter = WizardEnums.CategoryFilters.View;
                            break;
                    }
                    pg = elementPage;
                    break;

                case "E001":
                    pg = new PageQuestions
                    {
                        PageId = "E001",
                        Options =
                        {
                            new Option
                            {
                                NextPageId = "ELEMENT",
                                AnswerArgs = WizardEnums.CategoryOptions.Architectural,
                                ButtonImage = GetButtonImage("E001_Architectural"),
                                PrimaryText = MCResources.Wizard_Pages_E001_Architectural_PrimaryText,
                                DescriptionText = MCResources.Wizard_Pages_E001_Architectural_Description
                            },
                            new Option
                            {
                                NextPageId = "ELEMENT",
                                AnswerArgs = WizardEnums.CategoryOptions.MEP,
                                ButtonImage = GetButtonImage("E001_MEP"),
                                PrimaryText = MCResources.Wizard_Pages_E001_MEP_PrimaryText,
                                DescriptionText = MCResources.Wizard_Pages_E001_MEP_Description
                            },
                            new Option
                            {
                                NextPageId = "ELEMENT",
                                AnswerArgs = WizardEnums.CategoryOptions.Structural,
                                ButtonImage = GetButtonImage("E001_Structural"),
                                PrimaryText = MCResources.Wizard_Pages_E001_Structural_PrimaryText,
                                DescriptionText = MCResources.Wizard_Pages_E001_Structural_Description
                            }
                        }
                    };
                    break;

                case "E110":
                    // E110 subscribes to pg_Continue itself and returns early. It therefore skips
                    // the subscription at the end of the method and is not subscribed twice.
                    var e110 = new PageQuestions
                    {
                        PageId = "E110"
                    };
                    // True leads on to FILTER for further conditions.
                    e110.Options.Add(new Option
                    {
                        NextPageId = "FILTER",
                        AnswerArgs = true,
                        ButtonImage = GetButtonImage("E110_Match"),
                        PrimaryText = MCResources.Wizard_Pages_E110_Info_PrimaryText
                    });
                    // False goes straight to DONE and makes pg_Continue add the instance filter.
                    e110.Options.Add(new Option
                    {
                        NextPageId = "DONE",
                        AnswerArgs = false,
                        ButtonImage = GetButtonImage("E110_Placed"),
                        PrimaryText = MCResources.Wizard_Pages_E110_Placed_PrimaryText
                    });
                    e110.Continue += pg_Continue;
                    return e110;

                case "FILTER":
                    // Both answers lead to MODEL; the boolean becomes _includeMode in pg_Continue.
                    pg = new PageQuestions
                    {
                        PageId = "FILTER",
                        Options =
                        {
                            new Option
                            {
                                NextPageId = "MODEL",
                                ButtonImage = GetButtonImage("Filter_Include"),
                                PrimaryText = MCResources.Wizard_Pages_Filter_Include_PrimaryText,
                                AnswerArgs = true
                            },
                            new Option
                            {
                                NextPageId = "MODEL",
                                ButtonImage = GetButtonImage("Filter_Exclude"),
                                PrimaryText = MCResources.Wizard_Pages_Filter_Exclude_PrimaryText,
                                AnswerArgs = false
                            }
                        }
                    };
                    break;

                case "MODEL":
                    // MODEL's options depend on _checkMode. ElementCheck gets eight: parameter,
                    // room or space, phase, level, host, family name, workset and option, plus
                    // structural type for the Structural discipline. Annotative gets parameter,
                    // view and family name. Datum gets parameter, workset and option. Views gets
                    // only parameter.
                    var p = new PageQuestions
                    {
                        PageId = "MODEL"
                    };
                    p.Options.Add(new Option
                    {
                        NextPageId = "E210",
                        PrimaryText = MCResources.Wizard_Pages_Model_Parameter_PrimaryText,
                        GenerateInstanceFilter = false
                    });
                    if (_checkMode == WizardEnums.S100PageOptions.ElementCheck)
                    {
                        p.Options.Add(new Option
                        {
                            NextPageId = "E220",
                            PrimaryText = MCResources.Wizard_Pages_Model_RoomOrSpace_PrimaryText,
                            GenerateInstanceFilter = true
                        });
                        p.Options.Add(new Option
                        {
                            NextPageId = "E230",
                            PrimaryText = MCResources.Wizard_Pages_Model_Phase_PrimaryText,
                            GenerateInstanceFilter = true
                        });
                        p.Options.Add(new Option
                        {
                            NextPageId = "E260",
                            PrimaryText = MCResources.Wizard_Pages_Model_Level_PrimaryText,
                            GenerateInstanceFilter = true
                        });
                        p.Options.Add(new Option
                        {
                            NextPageId = "E270",
                            PrimaryText = MCResources.Wizard_Pages_Model_Host_PrimaryText,
                            GenerateInstanceFilter = true
                        });
                    }
                    if (_checkMode == WizardEnums.S100PageOptions.Annotative)
                    {
                        p.Options.Add(new Option
                        {
                            NextPageId = "E200",
                            PrimaryText = MCResources.Wizard_Pages_Model_View_PrimaryText,
                            GenerateInstanceFilter = true
                        });
                    }
                    if (_checkMode == WizardEnums.S100PageOptions.ElementCheck || _checkMode == WizardEnums.S100PageOptions.Annotative)
                    {
                        p.Options.Add(new Option
                        {
                            NextPageId = "NAME",
                            PrimaryText = MCResources.Wizard_Pages_Model_FamilyName_PrimaryText,
                            GenerateInstanceFilter = false,
                            AnswerArgs = new NamingArgs { IsNumber = false, ObjectType = WizardEnums.NamingObjectTypes.Family }
                        });
                    }
                    if (_checkMode == WizardEnums.S100PageOptions.Datum || _checkMode == WizardEnums.S100PageOptions.ElementCheck)
                    {
                        p.Options.Add(new Option
                        {
                            NextPageId = "NAME",
                            PrimaryText = MCResources.Wizard_Pages_Model_Workset_PrimaryText,
                            GenerateInstanceFilter = true,
                            AnswerArgs = new NamingArgs { IsNumber = false, ObjectType = WizardEnums.NamingObjectTypes.Workset }
                        });
                        p.Options.Add(new Option
                        {
                            NextPageId = "NAME",
                            PrimaryText = MCResources.Wizard_Pages_Model_Option_PrimaryText,
                            GenerateInstanceFilter = true,
                            AnswerArgs = new NamingArgs { IsNumber = false, ObjectType = WizardEnums.NamingObjectTypes.Option }
                        });
                    }
                    if (_checkMode == WizardEnums.S100PageOptions.ElementCheck && _disciplineFilter == WizardEnums.CategoryOptions.Structural)
                    {
                        p.Options.Add(new Option
                        {
                            NextPageId = "E240",
                            PrimaryText = MCResources.Wizard_Pages_Model_StructuralType_PrimaryText,
                            GenerateInstanceFilter = true
                        });
                    }

                    pg = p;
                    break;

                case "E200":
                    // E200 either compares a view name on NAME or asks on E300 whether the element
                    // is in a view.
                    pg = new PageQuestions
                    {
                        PageId = "E200",
                        Options =
                        {
                            new Option
                            {
                                NextPageId = "NAME",
                                ButtonImage = GetButtonImage("E200_Name"),
                                PrimaryText = MCResources.Wizard_Pages_E200_ViewName_PrimaryText,
                                AnswerArgs =  new NamingArgs { IsNumber = false, ObjectType = WizardEnums.NamingObjectTypes.View }
                            },
                            new Option
                            {
                                NextPageId = "E300",
                                ButtonImage = GetButtonImage("E200_InView"),
                                PrimaryText = MCResources.Wizard_Pages_E200_InView_PrimaryText
                            }
                        }
                    };
                    break;

                case "E210":
                    // E210 lists the comparison conditions. Items with RequiresAdditionalData
                    // false (IsNull, Unset, NotNull, Set) need no typed value, and
                    // GetFilterForPage stores "True" for them.
                    pg = new PageParameter
                    {
                        PageId = "E210",
                        NextPageId = "REPEAT",
                        Items =
                        {
                            new ListItemVM {Id = Conditions.Equals, RequiresAdditionalData = true, Value = Conditions.Equals.GetConditionDisplayLong(false)},
                            new ListItemVM {Id = Conditions.NotEquals, RequiresAdditionalData = true, Value = Conditions.NotEquals.GetConditionDisplayLong(false)},
                            new ListItemVM {Id = Conditions.GreaterThan, RequiresAdditionalData = true, Value = Conditions.GreaterThan.GetConditionDisplayLong(false)},
                            new ListItemVM {Id = Conditions.LessThan, RequiresAdditionalData  = true, Value = Conditions.LessThan.GetConditionDisplayLong(false)},
                            new ListItemVM {Id = Conditions.GreaterOrEqual, RequiresAdditionalData = true, Value = Conditions.GreaterOrEqual.GetConditionDisplayLong(false)},
                            new ListItemVM {Id = Conditions.LessOrEqual, RequiresAdditionalData = true, Value = Conditions.LessOrEqual.GetConditionDisplayLong(false)},
                            new ListItemVM {Id = Conditions.Between, RequiresAdditionalData = true, Value = Conditions.Between.GetConditionDisplayLong(false)},
                            new ListItemVM {Id = Conditions.NotBetween, RequiresAdditionalData = true, Value = Conditions.NotBetween.GetConditionDisplayLong(false)},

                            new ListItemVM {Id = Conditions.IsNull, RequiresAdditionalData = false, Value = Conditions.IsNull.GetConditionDisplayLong(false)},
                            new ListItemVM {Id = Conditions.Unset,  RequiresAdditionalData = false, Value = Conditions.Unset.GetConditionDisplayLong(false)},
                            new ListItemVM {Id = Conditions.NotNull, RequiresAdditionalData = false, Value = Conditions.NotNull.GetConditionDisplayLong(false)},
                            new ListItemVM {Id = Conditions.Set, RequiresAdditionalData = false, Value = Conditions.Set.GetConditionDisplayLong(false)},

                            new ListItemVM {Id = Conditions.Contains, RequiresAdditionalData = true, Value = Conditions.Contains.GetConditionDisplayLong(false)},
                            new ListItemVM {Id = Conditions.Begins, RequiresAdditionalData = true, Value = Conditions.Begins.GetConditionDisplayLong(false)}
                        }
                    };
                    break;

                case "E220":
                    // Both answers lead to E310, and each carries the Room or Space choice.
                    pg = new PageQuestions
                    {
                        PageId = "E220",
                        Options = {
                            new Option
                            {
                                NextPageId = "E310",
                                ButtonImage = GetButtonImage("E220_Room"),
                                PrimaryText = MCResources.Wizard_Pages_E220_Room_PrimaryText,
                                AnswerArgs = WizardEnums.RoomSpaceOptions.Room
                            },
                            new Option
                            {
                                NextPageId = "E310",
                                ButtonImage = GetButtonImage("E220_Space"),
                                PrimaryText = MCResources.Wizard_Pages_E220_Space_PrimaryText,
                                AnswerArgs = WizardEnums.RoomSpaceOptions.Space
                            }
                        }
                    };
                    break;

                case "E230":
                    // Created and demolished phases are compared by name on NAME, while the status
                    // option goes to E320.
                    pg = new PageQuestions
                    {
                        PageId = "E230",
                        Options =
                        {
                            new Option {
                                NextPageId = "NAME",
                                ButtonImage = GetButtonImage("E230_Created"),
                                PrimaryText = MCResources.Wizard_Pages_E230_Created_PrimaryText,
                                AnswerArgs = new NamingArgs{ IsNumber = false, ObjectType = WizardEnums.NamingObjectTypes.PhaseCreated}
                            },
                            new Option {
                                NextPageId = "NAME",
                                ButtonImage = GetButtonImage("E230_Demolished"),
                                PrimaryText = MCResources.Wizard_Pages_E230_Demolished_PrimaryText,
                                AnswerArgs = new NamingArgs{ IsNumber = false, ObjectType = WizardEnums.NamingObjectTypes.PhaseDemolished}
                            },
                            new Option {
                                NextPageId = "E320",
                                ButtonImage = GetButtonImage("E230_Status"),
                                PrimaryText = MCResources.Wizard_Pages_E230_Status_PrimaryText
                            }
                        }
                    };
                    break;

                case "E240":
                    // E240 offers the structural types; the chosen item's Id becomes the filter
                    // value.
                    pg = new PageYesNoFilter
                    {
                        PageId = "E240",
                        NextPageId = "REPEAT",
                        Options =
                        {
                            new ListItemVM { Id = "Beam", Value = MCResources.Wizard_Pages_E240_Beam_PrimaryText },
                            new ListItemVM { Id = "Brace", Value = MCResources.Wizard_Pages_E240_Brace_PrimaryText },
                            new ListItemVM { Id = "Column", Value =MCResources.Wizard_Pages_E240_Column_PrimaryText },
                            new ListItemVM { Id = "Footing", Value = MCResources.Wizard_Pages_E240_Footing_PrimaryText },
                            new ListItemVM { Id = "NonStructural", Value = MCResources.Wizard_Pages_E240_NonStructural_PrimaryText },
                            new ListItemVM { Id = "UnknownFraming", Value = MCResources.Wizard_Pages_E240_UnknownFraming_PrimaryText }
                        }
                    };
                    break;

                case "E250":
                    // E250 takes free text, which becomes the class name to match.
                    pg = new PageTextEntry
                    {
                        PageId = "E250",
                        NextPageId = "REPEAT"
                    };
                    break;

                case "E260":
                    // The level is compared either by name on NAME or by elevation on E330.
                    pg = new PageQuestions
                    {
                        PageId = "E260",
                        Options =
                        {
                            new Option
                            {
                                NextPageId = "NAME",
                                ButtonImage = GetButtonImage("E260_Name"),
                                PrimaryText = MCResources.Wizard_Pages_E260_Name_PrimaryText,
                                AnswerArgs = new NamingArgs{ IsNumber = false, ObjectType = WizardEnums.NamingObjectTypes.Level }
                            },
                            new Option
                            {
                                NextPageId = "E330",
                                ButtonImage = GetButtonImage("E260_Elevation"),
                                PrimaryText = MCResources.Wizard_Pages_E260_Elevation_PrimaryText
                            }
                        }
                    };
                    break;

                case "E270":
                    // Hosted state goes to E340, and a host parameter comparison goes to E350.
                    pg = new PageQuestions
                    {
                        PageId = "E270",
                        Options =
                        {
                            new Option
                            {
                                NextPageId = "E340",
                                ButtonImage = GetButtonImage("E270_Hosted"),
                                PrimaryText = MCResources.Wizard_Pages_E270_Hosted_PrimaryText
                            },
                            new Option
                            {
                                NextPageId = "E350",
                                ButtonImage = GetButtonImage("E270_Parameter"),
                                PrimaryText = MCResources.Wizard_Pages_E270_HostParameter_PrimaryText
                            }
                        }
                    };
                    break;

                case "E300":
                    // The true and false answers become the values "True" and "False" in
                    // GetFilterForPage.
                    pg = new PageQuestions
                    {
                        PageId = "E300",
                        Options =
                        {
                            new Option
                            {
                                NextPageId = "REPEAT",
                                ButtonImage = GetButtonImage("E300_InView"),
                                AnswerArgs = true,
                                PrimaryText = MCResources.Wizard_Pages_E300_InView_PrimaryText
                            },
                            new Option
                            {
                                NextPageId = "REPEAT",
                                ButtonImage = GetButtonImage("E300_NoView"),
                                AnswerArgs = false,
                                PrimaryText = MCResources.Wizard_Pages_E300_NotInView_PrimaryText
                            }
                        }
                    };
                    break;

                case "E310":
                    // The texts are formatted with the literal placeholder <RoomOrSpace> rather
                    // than a real name. The two NAME options differ only in IsNumber.
                    pg = new PageQuestions
                    {
                        PageId = "E310",
                        Options =
                        {
                            new Option
                            {
                                NextPageId = "NAME",
                                ButtonImage = GetButtonImage("E310_Name"),
                                PrimaryText = string.Format(MCResources.Wizard_Pages_E310_Name_PrimaryText, "<RoomOrSpace>"),
                                AnswerArgs = new NamingArgs{ IsNumber = false, ObjectType = WizardEnums.NamingObjectTypes.Room}
                            },
                            new Option
                            {
                                NextPageId = "NAME",
                                ButtonImage = GetButtonImage("E310_Number"),
                                PrimaryText = string.Format(MCResources.Wizard_Pages_E310_Number_PrimaryText, "<RoomOrSpace>"),
                                AnswerArgs = new NamingArgs{ IsNumber = true, ObjectType = WizardEnums.NamingObjectTypes.Room}
                            },
                            new Option
                            {
                                NextPageId = "E400",
                                ButtonImage = GetButtonImage("E310_Placed"),
                                PrimaryText = string.Format(MCResources.Wizard_Pages_E310_Placed_PrimaryText, "<RoomOrSpace>")
                            }
                        }
                    };
                    break;

                case "E320":
                    // The phase status enum carried by the chosen option is stored by name as the
                    // filter value.
                    pg = new PageTextAndOptions
                    {
                        PageId = "E320",
                        Options =
                        {
                            new Option {
                                NextPageId = "REPEAT",
                                ButtonImage = GetButtonImage("E320_Existing"),
                                PrimaryText = MCResources.Wizard_Pages_E320_Existing_PrimaryText,
                                AnswerArgs = WizardEnums.PhaseStatusOptions.Existing
                            },
                            new Option {
                                NextPageId = "REPEAT",
                                ButtonImage = GetButtonImage("E320_New"),
                                PrimaryText = MCResources.Wizard_Pages_E320_New_PrimaryText,
                                AnswerArgs = WizardEnums.PhaseStatusOptions.New
                            },
                            new Option {
                                NextPageId = "REPEAT",
                                ButtonImage = GetButtonImage("E320_Temporary"),
                                PrimaryText = MCResources.Wizard_Pages_E320_Temporary_PrimaryText,
                                AnswerArgs = WizardEnums.PhaseStatusOptions.Temporary
                            },
                            new Option {
                                NextPageId = "REPEAT",
                                ButtonImage = GetButtonImage("E320_Demolished"),
                                PrimaryText = MCResources.Wizard_Pages_E320_Demolished_PrimaryText,
                                AnswerArgs = WizardEnums.PhaseStatusOptions.Demolished

                            },
                            new Option {
                                NextPageId = "REPEAT",
                                ButtonImage = GetButtonImage("E320_Future"),
                                PrimaryText = MCResources.Wizard_Pages_E320_Future_PrimaryText,
                                AnswerArgs = WizardEnums.PhaseStatusOptions.Future
                            }
                        }
                    };
                    break;

                case "E330":
                    // E330 collects a comparison and a level height for the elevation filter.
                    pg = new PageLevel
                    {
                        PageId = "E330",
                        NextPageId = "REPEAT"
                    };
                    break;

                case "E340":
                    pg = new PageQuestions
                    {
                        PageId = "E340",
                        Options =
                        {
                            new Option
                            {
                                NextPageId = "REPEAT",
                                ButtonImage = GetButtonImage("E340_Defined"),
                                PrimaryText = MCResources.Wizard_Pages_E340_Hosted_PrimaryText,
                                AnswerArgs = true
                            },
                            new Option
                            {
                                NextPageId = "REPEAT",
                                ButtonImage = GetButtonImage("E340_Undefined"),
                                PrimaryText = MCResources.Wizard_Pages_E320_NonHosted_PrimaryText,
                                AnswerArgs = false
                            }
                        }
                    };
                    break;

                case "E350":
                    // E350 repeats E210's list for host parameters; only Contains and Begins ask
                    // GetConditionDisplayLong for the true variant.
                    pg = new PageParameter
                    {
                        PageId = "E350",
                        NextPageId = "REPEAT",
                        Items =
                        {
                            new ListItemVM {Id = Conditions.Equals, RequiresAdditionalData = true, Value = Conditions.Equals.GetConditionDisplayLong(false)},
                            new ListItemVM {Id = Conditions.NotEquals, RequiresAdditionalData = true, Value = Conditions.NotEquals.GetConditionDisplayLong(false)},
                            new ListItemVM {Id = Conditions.GreaterThan, RequiresAdditionalData = true, Value = Conditions.GreaterThan.GetConditionDisplayLong(false)},
                            new ListItemVM {Id = Conditions.LessThan, RequiresAdditionalData  = true, Value = Conditions.LessThan.GetConditionDisplayLong(false)},
                            new ListItemVM {Id = Conditions.GreaterOrEqual, RequiresAdditionalData = true, Value = Conditions.GreaterOrEqual.GetConditionDisplayLong(false)},
                            new ListItemVM {Id = Conditions.LessOrEqual, RequiresAdditionalData = true, Value = Conditions.LessOrEqual.GetConditionDisplayLong(false)},
                            new ListItemVM {Id = Conditions.Between, RequiresAdditionalData = true, Value = Conditions.Between.GetConditionDisplayLong(false)},
                            new ListItemVM {Id = Conditions.NotBetween, RequiresAdditionalData = true, Value = Conditions.NotBetween.GetConditionDisplayLong(false)},

                            new ListItemVM {Id = Conditions.IsNull, RequiresAdditionalData = false, Value = Conditions.IsNull.GetConditionDisplayLong(false)},
                            new ListItemVM {Id = Conditions.Unset,  RequiresAdditionalData = false, Value = Conditions.Unset.GetConditionDisplayLong(false)},
                            new ListItemVM {Id = Conditions.NotNull, RequiresAdditionalData = false, Value = Conditions.NotNull.GetConditionDisplayLong(false)},
                            new ListItemVM {Id = Conditions.Set, RequiresAdditionalData = false, Value = Conditions.Set.GetConditionDisplayLong(false)},

                            new ListItemVM {Id = Conditions.Contains, RequiresAdditionalData = true, Value = Conditions.Contains.GetConditionDisplayLong(true)},
                            new ListItemVM {Id = Conditions.Begins, RequiresAdditionalData = true, Value = Conditions.Begins.GetConditionDisplayLong(true)}
                        }
                    };
                    break;

                case "E400":
                    // The two answers become "True" or "False" on an "Is Defined" filter for the
                    // room or space category.
                    pg = new PageQuestions
                    {
                        PageId = "E400",
                        Options =
                        {
                            new Option
                            {
                                NextPageId = "REPEAT",
                                ButtonImage = GetButtonImage("E400_Defined"),
                                PrimaryText = string.Format(MCResources.Wizard_Pages_E400_Defined_PrimaryText, "<RoomOrSpace>"),
                                AnswerArgs = true
                            },
                            new Option
                            {
                                NextPageId = "REPEAT",
                                ButtonImage = GetButtonImage("E400_Undefined"),
                                PrimaryText = string.Format(MCResources.Wizard_Pages_E400_Undefined_PrimaryText, "<RoomOrSpace>"),
                                AnswerArgs = false
                            }
                        }
                    };
                    break;

                case "NAME":
                    // NAME is set up after creation, when pg_Continue copies IsNumber and
                    // ObjectType from the NamingArgs payload.
                    pg = new PageName
                    {
                        PageId = "NAME",
                        NextPageId = "REPEAT"
                    };
                    break;

                case "REPEAT":
                    // REPEAT always offers finishing. The option to add another condition, which
                    // leads back through FILTER, appears only when showFilterOnRepeat is true.
                    var repeat = new PageQuestions
                    {
                        PageId = "REPEAT"
                    };
                    repeat.Options.Add(new Option
                    {
                        NextPageId = "DONE",
                        ButtonImage = GetButtonImage("Repeat_Name"),
                        PrimaryText = MCResources.Wizard_Pages_Repeat_Finished_PrimaryText
                    });
                    if (showFilterOnRepeat)
                    {
                        repeat.Options.Add(new Option
                        {
                            NextPageId = "FILTER",
                            ButtonImage = GetButtonImage("Repeat_Filter"),
                            PrimaryText = MCResources.Wizard_Pages_Repeat_AddAnother_PrimaryText
                        });
                    }

                    pg = repeat;
                    break;

                case "USER DEFINED":
                    // The source page for USER DEFINED arrives later, as continueArgs in
                    // pg_Continue.
                    pg = new PageUserDefined
                    {
                        PageId = "USER DEFINED",
                        NextPageId = "REPEAT"
                    };
                    break;

                case "DONE":

                    // DONE is prefilled from the check; on the M240 branch GetFilterForPage has
                    // already set the name and description. The only place this class creates a
                    // check sets CheckType to UserBuilt, so Name comes from the check. Failure
                    // text is offered only for Exists and None results, not for Count or List.
                    pg = new PageDone
                    {
                        PageId = "DONE",
                        Description = _buildingCheck.Description,
                        FailText = _buildingCheck.FailureMessage,
                        Name = _buildingCheck.CheckType == CheckTypes.UserBuilt ? _buildingCheck.Name : _buildingCheck.CheckType.GetPrebuiltTitle(),
                        ShowFailureText = _buildingCheck.ResultCondition == ResultConditions.Exists || _buildingCheck.ResultCondition == ResultConditions.None
                    };
                    break;
            }

            // Ids without a case fall through here with pg still null.
            if (pg == null) return null;

            pg.Continue += pg_Continue;
            return pg;
        }

        /// <summary>
        /// Builds the filters for the answer on page pg, each bound to _buildingCheck. Most cases
        /// return one filter whose Operator is And or Not according to _includeMode. ELEMENT
        /// returns one filter per ticked item, and M240 may return two.
        /// </summary>
        private List<Filter> GetFilterForPage(OptionPageVM pg)
        {
            switch (pg.PageId)
            {
                case "ELEMENT":
                    {
                        // This flag is true when the check already has filters.
                        // In that case only the first of the new filters gets Operators.Or, and
                        // the rest keep the default operator from Filter. When the check has no
                        // filters yet, none of them gets Or.
                        var nextGetsOr = _buildingCheck.Filters.Count > 0;
                        var filters = new List<Filter>();
                        // Each ticked item becomes a category match: its Id text goes in Property,
                        // with Condition FamilyAndTypeName and Value "True". No operator from
                        // _includeMode is applied here.
                        foreach (var item in ((PageListSelect)pg).ListItems.Where(x => x.IsChecked))
                        {
                            var newFilter = new Filter(_buildingCheck, "")
                            {
                                Category = Categories.PartsAndAssemblies,
                                Condition = Conditions.FamilyAndTypeName,
                                Property = item.Id.ToString(),
                                Value = "True"
                            };
                            if (nextGetsOr) { newFilter.Operator = Operators.Or; nextGetsOr = false; }
                            filters.Add(newFilter);
                        }

                        return filters;
                    }

                // Parameter comparison on the element itself.
                case "E210":
                    {
                        var param = (PageParameter)pg;
                        return new List<Filter>
                        {
                            new Filter(_buildingCheck, "")
                            {
                                // Value is the typed parameter value only when the condition needs
                                // one; for IsNull, Unset, NotNull and Set it is "True". Unit and
                                // UnitClass pass through from the page.
                                Category = Categories.ParameterInformation,
                                Property = param.ParameterName,
                                Condition = (Conditions) param.SelectedItem.Id,
                                Value = param.SelectedItem.RequiresAdditionalData ? param.ParameterValue : "True",
                                Operator = _includeMode ? Operators.And: Operators.Not,
                                UnitClass = param.UnitClass,
                                Unit = param.Unit
                            }
                        };
                    }
                case "E240":
                    {
                        var yesNo = (PageYesNoFilter)pg;
                        return new List<Filter>{
                        new Filter(_buildingCheck, "")
                        {
                            // IsYes picks Equals or NotEquals against the chosen Id. Example:
                            // Column with a "no" answer gives Value "Column" and Condition
                            // NotEquals.
                            Category = Categories.Framing,
                            Property = "Value",
                            Condition = yesNo.IsYes ? Conditions.Equals : Conditions.NotEquals,
                            Value = yesNo.SelectedItem.Id.ToString(),
                            Operator = _includeMode ? Operators.And: Operators.Not
                        }};
                    }
                case "E250":
                    return new List<Filter>
                    {
                        new Filter(_buildingCheck, "")
                        {
                            // Matches elements whose full class name equals the typed text.
                            Category = Categories.RevitElementInformation,
                            Property = "Full Class Name",
                            Condition = Conditions.Equals,
                            Value = ((PageTextEntry)pg).Text,
                            Operator = _includeMode ? Operators.And: Operators.Not
                        }
                    };

                case "E300":
                    return new List<Filter>
                    {
                        new Filter(_buildingCheck, "")
                        {
                            // No Condition is set, so the Filter default applies; the answer gives
                            // Value "True" or "False".
                            Category = Categories.ViewOutput,
                            Property = "Is Defined",
                            Value = ((bool)((PageQuestions)pg).SelectedOption.AnswerArgs ? "True" : "False"),
                            Operator = _includeMode ? Operators.And: Operators.Not
                        }
                    };
                case "E320":
                    {
                        var answer = (WizardEnums.PhaseStatusOptions)((PageQuestions)pg).SelectedOption.AnswerArgs;
                        return new List<Filter>
                        {
                            new Filter(_buildingCheck, "")
                            {
                                // The page's Text is used as the property name, and the status
                                // enum name, for example "Demolished", as the value.
                                Category = Categories.PhaseInformation,
                                Property = ((PageTextAndOptions)pg).Text,
                                Condition = Conditions.Equals,
                                Value = answer.ToString(),
                                Operator = _includeMode ? Operators.And: Operators.Not
                            }
                        };
                    }
                case "E330":
                    {
                        var level = (PageLevel)pg;

                        return new List<Filter>
                        {
                            new Filter(_buildingCheck,"")
                            {
                                // The comparison is the first ticked comparer, and First throws if
                                // none is ticked. LevelHeight is written with the invariant
                                // culture, so the value text does not depend on the user's locale.
                                Category = Categories.Level,
                                Property = "Elevation",
                                Condition = (Conditions)level.Comparers.First(x => x.IsChecked).Id,
                                Value = level.LevelHeight.ToString(CultureInfo.InvariantCulture),
                                Operator = _includeMode ? Operators.And: Operators.Not
                            }
                        };
                    }
                case "E340":
                    {
                        var page = (PageQuestions)pg;
                        return new List<Filter>
                        {
                            new Filter(_buildingCheck, "")
                            {
                                // The first E340 answer carries true and gives "True"; the other
                                // gives "False".
                                Category = Categories.IsHosted,
                                Property = "Is Defined",
                                Condition = Conditions.Equals,
                                Value = ((bool)page.SelectedOption.AnswerArgs ? "True" : "False"),
                                Operator = _includeMode ? Operators.And: Operators.Not
                            }
                        };
                    }
                case "E350":
                    {
                        var param = (PageParameter) pg;
                        return new List<Filter>
                        {
                            new Filter(_buildingCheck, "")
                            {
                                // Same shape as E210, but aimed at the host's parameters.
                                Category = Categories.HostParameterInformation,
                                Property = param.ParameterName,
                                Condition = (Conditions) param.SelectedItem.Id,
                                Value = param.SelectedItem.RequiresAdditionalData ? param.ParameterValue : "True",
                                Operator = _includeMode ? Operators.And: Operators.Not,
                                Unit = param.Unit,
                                UnitClass = param.UnitClass
                            }
                        };
                    }
                case "E400":
                    {
                        var newFilter = new Filter(_buildingCheck, "");

                        // Category follows the option's RoomSpaceOption: Room gives
                        // Categories.Room, and any other value gives Categories.Space.
                        var space = ((PageQuestions)pg).SelectedOption.RoomSpaceOption;
                        newFilter.Category = space == WizardEnums.RoomSpaceOptions.Room ? Categories.Room : Categories.Space;
                        newFilter.Property = "Is Defined";
                        newFilter.Value = ((bool)((PageQuestions)pg).SelectedOption.AnswerArgs ? "True" : "False");
                        newFilter.Operator = _includeMode ? Operators.And: Operators.Not;

                        return new List<Filter> {newFilter};
                    }

                case "NAME":
                    {
                        var page = (PageName)pg;
                        // Property starts as "Name" and changes to "Number" only for Room or Space
                        // with IsNumber set. Category follows ObjectType, and a type without a
                        // case keeps the Filter default.
                        var name = new Filter(_buildingCheck, "")
                        {
                            Property = "Name"
                        };
                        switch (page.ObjectType)
                        {
                            case WizardEnums.NamingObjectTypes.Family:
                                name.Category = Categories.FamilyExtensions;
                                break;
                            case WizardEnums.NamingObjectTypes.Level:
                                name.Category = Categories.Level;
                                break;
                            case WizardEnums.NamingObjectTypes.Option:
                                name.Category = Categories.DesignOptions;
                                break;
                            case WizardEnums.NamingObjectTypes.PhaseCreated:
                                name.Category = Categories.PhaseCreated;
                                break;
                            case WizardEnums.NamingObjectTypes.PhaseDemolished:
                                name.Category = Categories.PhaseDemolished;
                                break;
                            case WizardEnums.NamingObjectTypes.Room:
                                name.Category = Categories.Room;
                                if (page.IsNumber) name.Property = "Number";
                                break;
                            case WizardEnums.NamingObjectTypes.Space:
                                name.Category = Categories.Space;
                                if (page.IsNumber) name.Property = "Number";
                                break;
                            case WizardEnums.NamingObjectTypes.View:
                                name.Category = Categories.ViewOutput;
                                break;
                            case WizardEnums.NamingObjectTypes.Workset:
                                name.Category = Categories.Workset;
                                break;
                        }
                        // The comparison is the first ticked comparer, and First throws if none is
                        // ticked; the typed text becomes the value.
                        name.Condition = (Conditions)page.Comparers.First(x => x.IsChecked).Id;
                        name.Value = page.Text;
                        name.Operator = _includeMode ? Operators.And : Operators.Not;
                        return new List<Filter> { name };
                    }

                case "M240":
                    {
                        // Besides building the filter, this case writes the check's name and
                        // description, which the DONE page then shows.
                        var answer = (WizardEnums.CoordinationOptions)((PageQuestions)pg).SelectedOption.AnswerArgs;

                        var duplicate = new Filter(_buildingCheck, "");
                        // Every option except ModelGroup sets this flag and so also gets the
                        // instance filter; ModelGroup returns a single filter.
                        var needsInstance = false;

                        switch (answer)
                        {
                            case WizardEnums.CoordinationOptions.Duplicate:
                                needsInstance = true;
                                duplicate.Category = Categories.Context;
                                duplicate.Property = "Location";
                                duplicate.Condition = Conditions.Equals;
                                duplicate.Value = "True";

                                _buildingCheck.Name = MCResources.Wizard_Checks_DuplicateElements_Name;
                                _buildingCheck.Description = MCResources.Wizard_Checks_DuplicateElements_Description;
                                break;

                            case WizardEnums.CoordinationOptions.GenericModel:
                                duplicate.Category = Categories.PartsAndAssemblies;
                                duplicate.Condition = Conditions.FamilyAndTypeName;
                                duplicate.Property = "OST_GenericModel";
                                duplicate.Value = "True";

                                needsInstance = true;
                                _buildingCheck.Name = MCResources.Wizard_Checks_GenericModels_Name;
                                _buildingCheck.Description = MCResources.Wizard_Checks_GenericModels_Description;
                                break;

                            case WizardEnums.CoordinationOptions.InPlace:
                                duplicate.Category = Categories.FamilyExtensions;
                                duplicate.Property = "Is In Place";
                                duplicate.Condition = Conditions.Equals;
                                duplicate.Value = "True";

                                needsInstance = true;
                                _buildingCheck.Name = MCResources.Wizard_Checks_InPlace_Name;
                                _buildingCheck.Description = MCResources.Wizard_Checks_InPlace_Description;
                                break;

                            case WizardEnums.CoordinationOptions.Mass:
                                duplicate.Category = Categories.PartsAndAssemblies;
                                duplicate.Condition = Conditions.FamilyAndTypeName;
                                duplicate.Property = "OST_Mass";
                                duplicate.Value = "True";

                                needsInstance = true;
                                _buildingCheck.Name = MCResources.Wizard_Checks_Mass_Name;
                                _buildingCheck.Description = MCResources.Wizard_Checks_Mass_Description;
                                break;

                            case WizardEnums.CoordinationOptions.ModelGroup:
                                // Groups are matched by their full class name rather than by
                                // category.
                                duplicate.Category = Categories.RevitElementInformation;
                                duplicate.Property = "Full Class Name";
                                duplicate.Condition = Conditions.Equals;
                                duplicate.Value = "Autodesk.Revit.DB.Group";

                                _buildingCheck.Name = MCResources.Wizard_Checks_Groups_Name;
                                _buildingCheck.Description = MCResources.Wizard_Checks_Groups_Description;
                                break;
                        }
                        // The M240 branch never passes FILTER, so this uses whatever _includeMode
                        // holds: true unless changed earlier.
                        duplicate.Operator = _includeMode ? Operators.And : Operators.Not;
                        return needsInstance ? new List<Filter> { duplicate, GetInstanceFilter() } : new List<Filter> { duplicate };
                    }

            }

            // Ids without a case return null.
            return null;
        }

        /// <summary>
        /// Loads a PNG from Images/WizardIcons inside the BIT.ModelChecker.Core assembly through a
        /// WPF pack URI; fileName is given without its extension.
        /// </summary>
        private ImageSource GetButtonImage([Localizable(false)]string fileName)
        {
            return
                new BitmapImage(new
                    System.Uri($"pack://application:,,,/BIT.ModelChecker.Core;component/Images/WizardIcons/{fileName}.png", System.UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// Filter that limits the check to instances: "Is Element Type" equals "False". It is bound
        /// to _buildingCheck, so it can only be made after START has been continued.
        /// </summary>
        private Filter GetInstanceFilter()
        {
            return new Filter(_buildingCheck, "")
            {
                Category = Categories.TypeOrInstance,
                Property = "Is Element Type",
                Condition = Conditions.Equals,
                Value = "False"
            };
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Runs when the 1.5 second timer elapses and clears the flag. The setter returns early
        /// when the value is already false, so later ticks change nothing.
        /// </summary>
        private void _vanTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            ShowWizardVan = false;
        }

        #endregion
    }
}
