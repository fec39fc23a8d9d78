/*
 * Builds analytics events and hands them off for delivery. Each sender method turns its arguments,
 * and any values stored earlier for a screen, into a dictionary keyed by lowercased Parameter
 * names, then calls SendEvent with a Name member. SendEvent merges the process-wide global
 * parameters into that dictionary and builds the event JSON through
 * RalrezoEventMgr.CreateEventJSON. It passes the JSON to RalrezoEventMgr.EnqueueEvent, then
 * schedules a Crashlytics log line and a UXCam event through RalrezoManager.RunOnMainThread. Two
 * static maps hold the shared state: global parameters and per-Context parameters, which senders
 * read at the moment they run, so a screen must set them before the matching send.
 * CreateLessonPlay and SendEvent(JSON) bypass both the global merge and the logging step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Fabric.Crashlytics;
using UnityEngine;
using UnityEngine.Scripting;


namespace Belsadex.Bravetor.Analytics
{
	/// <summary>
	/// Every member is static and the nested classes only group sender methods by screen or flow.
	/// They all funnel into the same SendEvent overloads and share the two parameter stores
	/// declared below.
	/// </summary>
	public class Events
	{
		/// <summary>
		/// Keys for the per-screen store m_contextParams. Each sender reads from one fixed Context,
		/// so a value set under Subscription is not visible to a sender that reads from History.
		/// These names never appear in an event payload themselves.
		/// </summary>
		public enum Context
		{
			Launcher,
			Activity,
			History,
			Rate_Us_Reward,
			Subscription,
			LKLive,
			ForParents,
			MinigameTest,
			ManagementSubscription
		}

		/// <summary>
		/// Event identifiers. The queued event and the UXCam call use the lowercased member name,
		/// so Lesson_Start becomes lesson_start, while the Crashlytics line keeps Lesson_Start.
		/// Renaming a member changes the event name that is sent.
		/// </summary>
		public enum Name
		{
			Active_User,
			Logout_Start,
			/// <summary>
			/// Sent by many nested classes, each with its own parameter set. Some pass success as a
			/// bool and others as a string, and some add a fixed feature or provider value, so
			/// consumers see differing shapes under this one event name.
			/// </summary>
			Parental_Control,
			Internet_Failure,
			Internet_Go_offline,
			Internet_Go_online,
			Attribution,
			Session_Start,
			Session_Stop,
			Session_Restore,
			App_Open,
			Oxford_logo,
			Push_Open,
			Curriculum_Lesson,
			Curriculum_Medal,
			Curriculum_Plus_Info,
			Curriculum_Less_Info,
			Curriculum_Back,
			Curriculum_Enter,
			Curriculum_Exit,
			Material_Enter,
			Material_Load,
			Support_Enter,
			DiskManagement_Enter,
			DiskManagement_Exit,
			Login_Offline,
			Offline_Enter,
			Offline_Trial_Enter,
			Offline_Trial_Retry,
			Offline_Trial_Premium,
			Offline_Trial_Start,
			Offline_Trial_Back_Online,
			Lesson_Start, // A new lesson opened
			Lesson_Play, // An experience finished, with data
			Lesson_Download,
			Fake_Bug,
			Lesson_Start_Playing,

	// Subscription
			Subscription_Enter, // Update context params before send
			Subscription_Exit, // Update context params before send
			Subscription_Purchase_Click,
			Subscription_tos, // The user clicked on the link TOS or much for more info
			Subscription_Restore,
			Subscription_Purchase_OK,
			Subscription_Retry,
			Subscription_Purchase_Cancel,
			Subscription_Feedback,
			Subscription_Feedback_Expensive_Enter,
			Subscription_Error_Enter,
			Subscription_Feedback_Enter,
			Subscription_Feedback_Thx_Enter,
			Subscription_Unlimited_Enter,
			Subscription_Plan_Select, // Update context params before send
			Subscription_Unlimited_Exit, // Update context params before send
			Subscription_Welcome,

			Feedback_Other_Exit,
			Feedback_Other_Sent,
			Feedback_Different_Exit,
			Feedback_Different,
			Feedback_Thanks,

	// OnBoarding
			// Features
			General_Intro,
			OnBoarding_Back,
			OnBoarding_Home,

			// Signup
			Signup_Start,
			Signup_Person,
			Educator_Create_Account,
			Signup_Level,
			Signup_Age,
			Signup_Gender,
			Signup_Name,
			Signup_Creating_Program,
			Signup_Program_Created,
			Signup_Validation_Fail, // If the validation of infomation fails
			Signup_Sent, // If the validation passes and the service thinks the sign up is valid
			Signup_Result, // The result sent by the signup service
			Signup_Recover_Click,
			Signup_Recover_Sent,
			Signup_fb_click,

			// Post Boarding 
			PostOnBoarding_Method, // Screen showing the different ways of learning the Bravetor Method.
			PostOnBoarding_Help, // Screen showing three ways for the practicing parents to get help.
			PostOnBoarding_Basic, // Screen showing three kind of bsic activities to start in kids app.

			// Login
			Login_Start,
			Login_Validation_Fail, // If the validation of infomation fails
			Login_Sent, // If the validation passes and the service thinks the sign up is valid
			Login_Result, // The result sent by the signup service
			Login_Recover_Click,
			Login_Recover_Sent,
			Login_Fb_click,

	// Home
			Launcher_Enter,
			Topic_Select,
			Activity_Open_Gift, 	// Locked lesson clicked, so the gift was opened
			Parents_Enter, 			// Parental control in the launcher
			Activity_Enter, 		// new activity starts preview
			Activity_Download,		// activity clicked to force-download
			Activity_Exit,
			Activity_Select, 		// user selected an activity
			Audiobook_Mode,

			Force_Update_Display,
			Force_Update_Click,

			// Stats
			Load_Time, // MS = intent launched --> first game scene is loaded and restoring progress is over

			Reports_Enter,
			Reports_Load,
			Reports_Exit,

			RateUs_Enter,
			RateUs_Result,
			RateUs_Feedback_Enter,
			RateUs_Feedback_Result,
			RateUs_Thanks_Enter,
			RateUs_Thanks_Result,
			RateUs_Reward_Enter,
			RateUs_Reward_Exit,
			RateUs_Reward_Result,
			Review_Reward_Thanks_Enter,
			Review_Reward_Thanks_Result,

			Push_Enter,
			Push_Result,

			Share_Enter,
			Share_Sent,
			Share_Exit,

			Learning_Gears_Enter,
			Learning_Gears_Exit,

			Lesson_Teaser_Enter,
			Lesson_Teaser_Exit,

			Launcher_Exit,

			Upgrade_Enter,
			Upgrade_Click,

			Teaser_Enter,
			Teaser_Exit,

			Referral_Enter,
			Referral_Exit,
			Referral_Sent,

			Referred_User_Enter,
			Referred_User_Exit,

			/// <summary>
			/// These three are sent only by the Logs class, with incPosition false and fixed
			/// snake_case keys instead of Parameter names.
			/// </summary>
			Log,
			Log_Error,
			Log_Info,

			Parents_exit,
			Profile_Enter,
			Method_enter,

			Live_Enter,

			Signup_Permissions_Enter,
			Signup_Permissions_Sent,
			Signup_Permissions_Result,

			Favorites_Enter,
			Favorite_Activity_Added,
			Favorite_Activity_Removed,

			/// <summary>
			/// Case in these member names has no effect on what is sent, because senders lowercase
			/// the name; Subscription_Galrotro_enter goes out as subscription_galrotro_enter.
			/// </summary>
			Subscription_Galrotro_enter,
			Subscription_Galrotro_exit,
			Galrotro_Cancel_Sent,
			Galrotro_Cancel_Result,
			Galrotro_Cancel_Exit,

			History_Enter,
			History_Exit,

			Tutorial_Enter,
			Tutorial_Exit,

			Deeplink_Open,
			NewContent_Enter,

			Live_Exit,
			Live_More_Info,
			Live_Schedule_Trial,

			Test_Enter,
			Test_Exit,
			
			Manage_Subscription_Enter,
			Manage_Subscription_Exit,
			Manage_Subscription_Back,
			
			Subscription_Details_Enter,
			Subscription_Details_Exit,
			
			Cancellation_Questionary_Enter,
			Cancellation_Questionary_Result,
			Cancellation_Questionary_Exit,
			
			Cancellation_Teaser_Enter,
			Cancellation_Teaser_Result,
			Cancellation_Teaser_Exit,

			Cancellation_Steps_Enter,
			Cancellation_Steps_Exit,
			
			Cancellation_Success_Enter,
			Cancellation_Success_Exit,

			Material_Exit,
		}

		/// <summary>
		/// Payload keys. Senders write Parameter.X.ToString().ToLower(), so Prev_Lesson becomes
		/// prev_lesson and Product_type becomes product_type. CreateEvent lowercases global keys
		/// the same way, and that shared lowercase form lets a key supplied by the caller block the
		/// matching global value.
		/// </summary>
		public enum Parameter
		{
			Source,
			Duration,
			Push_ID,
			Topic,
			Box,
			Option,
			Type,
			Game,
			Selected,
			Success,
			Time,
			Child_Level,
			Level_Start,
			Level_End,
			Completed,
			Hits,
			Mistakes,
			/// <summary>
			/// Inside Events the bare word Name means the event enum. This member is therefore
			/// always written with its enum prefix, as Parameter.Name.
			/// </summary>
			Name,
			Feature,
			Product,
			Total_Goals,
			Level_Name,
			Email,
			From,
			To,
			Description,
			Reason,
			Login_Provider,
			Signup_Provider,
			Level, // The level selected
			Step_Id, // The current visible step action number, as indicated in the onboarding
			Step_Description, // The current visible step description, as indicated in the onboarding
			Objectives,
			Loading_Time,
			Lesson_Loaded,
			Interruptions,
			Revenue,
			Currency,
			Age,
			Gender,
			Device,
			Version_Required,
			Outcome,
			Give_Feedback,
			Review_App,
			Share_Provider,
			Shared,
			Prev_Lesson,
			Referral_Provider,
			Bundles,
			Person,
			Login_Type,
			Product_type,
			Activity,
			Category,
			Activity_Loaded,
			Automatic,
			Give_Permission,
			Partner,
			Platform,
			PaymentScreen,
			Method,
			Autoplay,
			Mode,
			PlaylistElement,
			PlaylistWeight,
			PreviewDuration,
			Locked,
			Deeplink_ID,
			Rating,
			Review,
			Review_Intention,
			Video_Shown,
			Plan,
			Successes_VS_Attempts,
			
			Subscription_Status,
			Result
		}

		/// <summary>
		/// Values for the enum overloads of SetGlobalParam and SetContextParam, stored under their
		/// exact names such as KidsMode. None also supplies the fallback text returned by
		/// GetGlobalParam and GetContextParam.
		/// </summary>
		public enum Value
		{
			// generic values
			None,
			App_Open,
			EducatorsMode,
			KidsMode,
			PostOnboarding,
			Educators_Launcher,
			Kids_Launcher,
			Educators,
			Completed_Activity,
			Horizontal_Scroll,
			Arrows,
			Button,
			Scroll,
			Launcher,
			Swipe,
			Closed_Activity
		}

		/// <summary>
		/// Parameters that CreateEvent adds to every event built through it. Values are stored
		/// exactly as given, without lowercasing. A null or empty value stays in the map but is
		/// skipped during the merge.
		/// </summary>
		private static Dictionary<Parameter, string> m_globalParams = new Dictionary<Parameter, string>();
		/// <summary>
		/// One inner map per Context, created on the first SetContextParam for that context and
		/// kept afterwards, even when emptied. Values persist until they are removed, reset or
		/// overwritten, so a value left over from an earlier screen is reported if the caller does
		/// not update it.
		/// </summary>
		private static Dictionary<Context, Dictionary<Parameter, string>> m_contextParams = new Dictionary<Context, Dictionary<Parameter, string>>();

		/// <summary>
		/// Instances carry no state; every member is reached statically.
		/// </summary>
		public Events() {}
		
		#region NEW_FLAGS
		
		/// <summary>
		/// Sends the lesson under the activity key, plus source and prev_lesson. All three are
		/// included even when null or empty, because only global values are filtered for emptiness.
		/// </summary>
		public static void SendLessonStart(string lesson, string source, string prevLesson)
		{
			
			Events.SendEvent(Events.Name.Lesson_Start, new Dictionary<string, object> {
				{Events.Parameter.Activity.ToString().ToLower(), lesson},
				{Events.Parameter.Source.ToString().ToLower(), source},
				{Events.Parameter.Prev_Lesson.ToString().ToLower(),prevLesson}
			});
			
		}
		
		
		/// <summary>
		/// time is converted with double.ToString(), which follows the current culture, so 1.5 can
		/// be written as 1,5 on some devices. bundle_information is placed in the payload as a
		/// nested dictionary, and the JSON layer serializes it.
		/// </summary>
		public static void SendLessonDownload(string lesson, double time, Dictionary<string, Dictionary<string, object>> bundle_information)
		{
			Events.SendEvent(Events.Name.Lesson_Download, new Dictionary<string, object> {
				{Events.Parameter.Activity.ToString().ToLower(), lesson},
				{Events.Parameter.Time.ToString().ToLower(), time.ToString()},
				{Events.Parameter.Bundles.ToString().ToLower(), bundle_information}
			});

		}
		
		
		/// <summary>
		/// The lesson_play JSON is built by CreateLessonPlay and passed straight to
		/// SendEvent(JSON). The event therefore gets no global parameters and produces no
		/// Crashlytics line or UXCam event.
		/// </summary>
		public static void SendLessonPlay(string time, string childLevel, string completed, string totalObjectives, string loadingTime, string lesson, string lessonLoaded, Hashtable info)
		{
			SendEvent(CreateLessonPlay(time, childLevel, completed, totalObjectives, loadingTime, lesson, lessonLoaded, info));
		}
	
		/// <summary>
		/// Calls RalrezoEventMgr.CreateEventJSON directly instead of going through CreateEvent, so
		/// m_globalParams is never consulted; incPosition is passed as true. The objectives
		/// Hashtable is put in the payload as is under objectives, and the lesson goes under
		/// activity. The JSON is returned so callers can queue it themselves.
		/// </summary>
		public static JSON CreateLessonPlay(string time, string childLevel, string completed, string totalObjectives, string loadingTime, string lesson, string lessonLoaded, Hashtable info)
		{	
			
			JSON json = RalrezoEventMgr.CreateEventJSON(Events.Name.Lesson_Play.ToString().ToLower(), new Dictionary<string, object> {
				{Events.Parameter.Duration.ToString().ToLower(), time},
				{Events.Parameter.Child_Level.ToString().ToLower(), childLevel},
				{Events.Parameter.Completed.ToString().ToLower(), completed},
				{Events.Parameter.Total_Goals.ToString().ToLower(), totalObjectives},
				{Events.Parameter.Loading_Time.ToString().ToLower(), loadingTime},
				{Events.Parameter.Objectives.ToString().ToLower(), info},
				{Events.Parameter.Activity.ToString().ToLower(), lesson},
				{Events.Parameter.Lesson_Loaded.ToString().ToLower(), lessonLoaded}
			}, true);
			
			return json; 
		}
	
		/// <summary>
		/// Goes through the normal SendEvent path, so fake_bug is merged with the global
		/// parameters, queued, and also written to the Crashlytics log.
		/// </summary>
		public static void FakeBug(string lesson_id)
		{
			Events.SendEvent(Events.Name.Fake_Bug, new Dictionary<string, object> {{Events.Parameter.Activity.ToString().ToLower(), lesson_id}});
		}
		
		
		/// <summary>
		/// success is boxed as a bool. mode and feature are taken from the caller as given and are
		/// not lowercased.
		/// </summary>
		public static void SendKidsModeParentalControl(string source, string feature, string mode, bool success)
		{
			Events.SendEvent(Events.Name.Parental_Control, new Dictionary<string, object> {
				{Events.Parameter.Source.ToString().ToLower(), source},
				{Events.Parameter.Feature.ToString().ToLower(), feature},
				{Events.Parameter.Mode.ToString().ToLower(), mode},
				{Events.Parameter.Success.ToString().ToLower(), success}
			} );
		}
		
		/// <summary>
		/// Reads source and feature from the Rate_Us_Reward context at call time. An unset value
		/// goes out as none and every value is lowercased, so the screen has to set both with
		/// SetContextParam before this runs.
		/// </summary>
		public static void SendRateUsRewardEnter()
		{
			Events.SendEvent(Events.Name.RateUs_Reward_Enter, new Dictionary<string, object> {
				{
					Events.Parameter.Source.ToString().ToLower(),
					Events.GetContextParam(Events.Context.Rate_Us_Reward, Events.Parameter.Source)
				},
				{
					Events.Parameter.Feature.ToString().ToLower(),
					Events.GetContextParam(Events.Context.Rate_Us_Reward, Events.Parameter.Feature)
				}
			});
		}

		/// <summary>
		/// Reads the same two Rate_Us_Reward values as the enter event, so the pair reports
		/// matching values unless the context changes between the two calls.
		/// </summary>
		public static void SendRateUsRewardExit()
		{
			Events.SendEvent(Events.Name.RateUs_Reward_Exit, new Dictionary<string, object> {
				{
					Events.Parameter.Source.ToString().ToLower(),
					Events.GetContextParam(Events.Context.Rate_Us_Reward, Events.Parameter.Source)
				},
				{
					Events.Parameter.Feature.ToString().ToLower(),
					Events.GetContextParam(Events.Context.Rate_Us_Reward, Events.Parameter.Feature)
				}
			});
		}

		
		/// <summary>
		/// rating is boxed as an int and review is sent as given. Unlike the reward enter and exit
		/// events, no context values are read.
		/// </summary>
		public static void SendRateUsRewardResult(int rating, string review)
		{
			Events.SendEvent(Events.Name.RateUs_Reward_Result, new Dictionary<string, object> {
				{ Events.Parameter.Rating.ToString().ToLower(), rating},
				{ Events.Parameter.Review.ToString().ToLower(), review}
			});
		}
		
		/// <summary>
		/// No dictionary is passed, so CreateEvent starts a new one holding only the global
		/// parameters. The Crashlytics line and the UXCam call still receive null.
		/// </summary>
		public static void SendReviewRewardThanksEnter()
		{
			Events.SendEvent(Events.Name.Review_Reward_Thanks_Enter);
		}
		
		/// <summary>
		/// review_intention is boxed as a bool.
		/// </summary>
		public static void SendReviewRewardThanksResult(bool reviewIntention)
		{
			Events.SendEvent(Events.Name.Review_Reward_Thanks_Result, new Dictionary<string, object> { { Events.Parameter.Review_Intention.ToString().ToLower(), reviewIntention } });
		}
		
		/// <summary>
		/// The caller's activity goes under the activity key. The exit sender below puts its lesson
		/// argument under the same key, so enter and exit pair up on activity.
		/// </summary>
		public static void SendLessonTeaserEnter(string source, string activity)
		{
			Events.SendEvent(Events.Name.Lesson_Teaser_Enter, new Dictionary<string, object> {
				{Events.Parameter.Source.ToString().ToLower(), source},
				{Events.Parameter.Activity.ToString().ToLower(), activity}
			});
		}

		
		/// <summary>
		/// Uses the same two keys as the enter event; lesson is sent under activity.
		/// </summary>
		public static void SendLessonTeaserExit(string source, string lesson)
		{
			Events.SendEvent(Events.Name.Lesson_Teaser_Exit, new Dictionary<string, object> {
				{Events.Parameter.Source.ToString().ToLower(), source},
				{Events.Parameter.Activity.ToString().ToLower(), lesson}
			});
		}

		
		#endregion
		
		
		#region SUBSCRIPTION_MANAGEMENT
		
		/// <summary>
		/// Reads source, subscription_status and platform from the ManagementSubscription context.
		/// Every sender in this region and in the ManagementSubscription class reads these three,
		/// so setting them once covers the whole management flow until they are changed or reset.
		/// </summary>
		public static void SendManageSubscriptionEnter()
		{
			Events.SendEvent(Events.Name.Manage_Subscription_Enter, new Dictionary<string, object> {
				{Events.Parameter.Source.ToString().ToLower(), Events.GetContextParam(Events.Context.ManagementSubscription, Events.Parameter.Source)},
				{Events.Parameter.Subscription_Status.ToString().ToLower(), Events.GetContextParam(Events.Context.ManagementSubscription, Events.Parameter.Subscription_Status)},
				{Events.Parameter.Platform.ToString().ToLower(), Events.GetContextParam(Events.Context.ManagementSubscription, Events.Parameter.Platform)}
			});
			
		}
		
		
		/// <summary>
		/// Same three context fields as the enter event, read again at call time. A status change
		/// made between enter and exit therefore shows up in the exit.
		/// </summary>
		public static void SendManageSubscriptionExit()
		{
			Events.SendEvent(Events.Name.Manage_Subscription_Exit, new Dictionary<string, object> {
				{Events.Parameter.Source.ToString().ToLower(), Events.GetContextParam(Events.Context.ManagementSubscription, Events.Parameter.Source)},
				{Events.Parameter.Subscription_Status.ToString().ToLower(), Events.GetContextParam(Events.Context.ManagementSubscription, Events.Parameter.Subscription_Status)},
				{Events.Parameter.Platform.ToString().ToLower(), Events.GetContextParam(Events.Context.ManagementSubscription, Events.Parameter.Platform)}
			});
			
		}
		
		/// <summary>
		/// Reports the same ManagementSubscription fields as the management screen events, under
		/// its own event name.
		/// </summary>
		public static void SendSubscriptionDetailsEnter()
		{
			Events.SendEvent(Events.Name.Subscription_Details_Enter, new Dictionary<string, object> {
				{Events.Parameter.Source.ToString().ToLower(), Events.GetContextParam(Events.Context.ManagementSubscription, Events.Parameter.Source)},
				{Events.Parameter.Subscription_Status.ToString().ToLower(), Events.GetContextParam(Events.Context.ManagementSubscription, Events.Parameter.Subscription_Status)},
				{Events.Parameter.Platform.ToString().ToLower(), Events.GetContextParam(Events.Context.ManagementSubscription, Events.Parameter.Platform)}
			});
			
		}
		
		
		/// <summary>
		/// Same fields as the details enter event. Unset values go out as none.
		/// </summary>
		public static void SendSubscriptionDetailsExit()
		{
			Events.SendEvent(Events.Name.Subscription_Details_Exit, new Dictionary<string, object> {
				{Events.Parameter.Source.ToString().ToLower(), Events.GetContextParam(Events.Context.ManagementSubscription, Events.Parameter.Source)},
				{Events.Parameter.Subscription_Status.ToString().ToLower(), Events.GetContextParam(Events.Context.ManagementSubscription, Events.Parameter.Subscription_Status)},
				{Events.Parameter.Platform.ToString().ToLower(), Events.GetContextParam(Events.Context.ManagementSubscription, Events.Parameter.Platform)}
			});
		}
		
		
		#endregion
		
		
		/// <summary>
		/// Entry point for every sender method. The member name is passed on in its own case, for
		/// example Lesson_Start, and lowercased later, so only the Crashlytics line keeps the
		/// mixed-case form.
		/// </summary>
		public static void SendEvent(Events.Name name, Dictionary<string, object> parameters = null, bool incPosition = true)
		{
			SendEvent(name.ToString(), parameters, incPosition);
		}

		/// <summary>
		/// The event is built and handed to the queue synchronously on the calling thread. Only
		/// after that are the Crashlytics log and the UXCam call scheduled through
		/// RalrezoManager.RunOnMainThread.
		/// </summary>
		public static void SendEvent(string name, Dictionary<string, object> parameters = null, bool incPosition = true)
		{
			// CreateEvent writes the global parameters into the caller's dictionary itself, so a
			// non-null dictionary reaches the log line and UXCam with the globals already merged.
			// A null dictionary is replaced only inside CreateEvent, so those two steps still see
			// null.
			SendEvent(CreateEvent(name.ToLower(), parameters, incPosition));

			// The string is built now, on the calling thread, so it shows the parameters as they
			// are at this point. It keeps the name in its given case, giving text such as
			// Lesson_Start followed by an arrow and the serialized dictionary.
			string data = name + " => " + JSON.SerializeAny(parameters);
			
			// The lambda captures name and the parameters dictionary itself, not a copy. UXCam
			// therefore receives whatever the dictionary holds when the callback runs.
			RalrezoManager.RunOnMainThread(() =>
			{
				Crashlytics.Log(data);
				// UXCam gets the lowercased name, matching the queued event, and the same
				// dictionary object that CreateEvent merged into.
				UXCamMgr.GetInstance().SendEvent(name.ToLower(),parameters);
			});
		}

		/// <summary>
		/// Merges the globals and builds the JSON. A global is added only when its lowercased key
		/// is absent and its value is neither null nor empty, so the caller's keys win. With global
		/// source=KidsMode, a caller sending source=launcher keeps launcher, while a caller that
		/// omits source gets KidsMode, not lowercased.
		/// </summary>
		public static JSON CreateEvent(string name,Dictionary<string, object> parameters = null, bool incPosition = true )
		{
			// A null argument is replaced by a local empty dictionary so the merge has somewhere
			// to write. The caller's variable is not updated.
			if (parameters == null)
				parameters = new Dictionary<string, object>();

			foreach (var param in m_globalParams) 
			{
				string key = param.Key.ToString().ToLower();

				// GetContextParam never returns null, so any key a sender fills from a context is
				// always present. That includes the none placeholder, and it always blocks the
				// global value for the same key.
				if (!parameters.ContainsKey (key) && !String.IsNullOrEmpty (param.Value)) 
				{
					parameters.Add (key, param.Value);
				}
			}
			
			// name is lowercased here as well, so direct callers of CreateEvent may pass any case.
			return RalrezoEventMgr.CreateEventJSON(name.ToLower(), parameters, incPosition);
		}


		/// <summary>
		/// Passes a prebuilt event straight to RalrezoEventMgr.EnqueueEvent, with no global merge
		/// and no Crashlytics or UXCam step. SendLessonPlay uses this overload.
		/// </summary>
		public static void SendEvent(JSON json)
		{
			RalrezoEventMgr.EnqueueEvent(json);
		}


		/// <summary>
		/// Adds or overwrites the value, stored exactly as given: SetGlobalParam(Source, "Kids")
		/// sends Kids, not kids. Storing null or empty keeps the key, but CreateEvent skips it, and
		/// GetGlobalParam reports a null as None.
		/// </summary>
		public static void SetGlobalParam(Parameter parameter, string value)
		{
			m_globalParams [parameter] = value;
		}

		/// <summary>
		/// Stores the enum name, so Value.EducatorsMode is kept as EducatorsMode.
		/// </summary>
		public static void SetGlobalParam(Parameter parameter, Value value)
		{
			SetGlobalParam (parameter, value.ToString ());
		}

		/// <summary>
		/// Removing a parameter that was never set does nothing.
		/// </summary>
		public static void RemoveGlobalParam(Parameter parameter)
		{
			if (m_globalParams.ContainsKey (parameter)) 
			{
				m_globalParams.Remove (parameter);
			}
		}

		/// <summary>
		/// Returns the stored value, or None when the key is missing or holds null. An empty string
		/// is returned as is, and the result is not lowercased, unlike GetContextParam.
		/// </summary>
		public static string GetGlobalParam(Parameter parameter)
		{
			string value = null;

			m_globalParams.TryGetValue(parameter, out value);

			if (value == null) 
			{
				value = Value.None.ToString ();
			}

			return value;
		}

		/// <summary>
		/// Creates the context's inner map on first use, then adds or overwrites the parameter. The
		/// value is stored as given; lowercasing happens only when GetContextParam reads it back.
		/// </summary>
		public static void SetContextParam(Context context, Parameter parameter, string value)
		{
			if( !m_contextParams.ContainsKey (context))
			{
				m_contextParams.Add (context, new Dictionary<Parameter, string> ());
			}

			m_contextParams [context] [parameter] = value;
		}

		/// <summary>
		/// Stores the enum name, for example Value.Launcher as Launcher, which GetContextParam
		/// later returns as launcher.
		/// </summary>
		public static void SetContextParam(Context context, Parameter parameter, Value value)
		{
			SetContextParam (context, parameter, value.ToString ());
		}

		/// <summary>
		/// Both levels are checked, so removing from an unknown context or removing an absent key
		/// does nothing instead of throwing.
		/// </summary>
		public static void RemoveContextParam(Context context, Parameter parameter)
		{
			if ( m_contextParams.ContainsKey (context) && m_contextParams [context].ContainsKey (parameter)) 
			{
				m_contextParams [context].Remove (parameter);
			}
		}

		/// <summary>
		/// Clears every parameter of one context but keeps its inner map; an unknown context is
		/// ignored. After a reset, each read returns the default, which is none unless the caller
		/// gives one.
		/// </summary>
		public static void ResetContextParams(Context context)
		{
			if (m_contextParams.ContainsKey (context)) 
			{
				m_contextParams [context].Clear ();
			}
		}

		/// <summary>
		/// Looks the value up, falls back to defaultValue and then to None, and lowercases the
		/// result, so it never returns null. After SetContextParam(Subscription, Source,
		/// "Launcher") it returns launcher; with nothing set and no default it returns none.
		/// </summary>
		public static string GetContextParam(Context context, Parameter parameter, string defaultValue = null)
		{
			string value = null;

			if (m_contextParams.ContainsKey (context)) 
			{
				m_contextParams [context].TryGetValue (parameter, out value);
			}

			// Only null triggers the fallback. A stored empty string is returned as empty rather
			// than replaced by the default.
			if (value == null) 
			{
				if (defaultValue == null)
				{
					value = Value.None.ToString ();
				} else
				{
					value = defaultValue;
				}
			}

			// Lowercasing applies to defaults as well, so a default of "Home" comes back as home.
			return value.ToLower();
		}





		/// <summary>
		/// Session-independent events: activity, logout, and connectivity changes.
		/// </summary>
		public class GeneralEvents
		{
			public static void SendActiveUser()
			{
				// An empty dictionary, unlike a null one, carries the merged global parameters
				// into the log line and the UXCam call too.
				Events.SendEvent (Events.Name.Active_User, new Dictionary<string, object> ());
			}

			public static void SendLogout(string source)
			{
				Events.SendEvent (Events.Name.Logout_Start, new Dictionary<string, object> {{Events.Parameter.Source.ToString().ToLower(), source}});
			}

			/// <summary>
			/// Uses the shared Parental_Control event with only source and a bool success, and no
			/// feature.
			/// </summary>
			public static void SendLogoutParentalControl(string source, bool success)
			{
				Events.SendEvent (Events.Name.Parental_Control, new Dictionary<string, object> {{Events.Parameter.Source.ToString().ToLower(), source}, {Events.Parameter.Success.ToString().ToLower(), success}});
			}

			/// <summary>
			/// reason is sent as given under the reason key.
			/// </summary>
			public static void SendInternetFailure(string reason)
			{
				Events.SendEvent (Events.Name.Internet_Failure, new Dictionary<string, object> {
					{Events.Parameter.Reason.ToString().ToLower(), reason}
				});
			}

			public static void GoOffline()
			{
				Events.SendEvent (Events.Name.Internet_Go_offline, new Dictionary<string, object> ());
			}

			public static void GoOnline()
			{
				Events.SendEvent (Events.Name.Internet_Go_online, new Dictionary<string, object> ());
			}
		}

		/// <summary>
		/// Session lifecycle and attribution events.
		/// </summary>
		public class SessionEvents
		{
			public static void SendSessionStart()
			{
				Events.SendEvent (Events.Name.Session_Start, new Dictionary<string, object> ());
			}

			/// <summary>
			/// duration arrives already formatted as a string and is sent unchanged.
			/// </summary>
			public static void SendSessionStop(string duration)
			{
				Events.SendEvent (Events.Name.Session_Stop, new Dictionary<string, object> {
					{Events.Parameter.Duration.ToString().ToLower(), duration}
				});
			}

			public static void SendSessionRestore()
			{
				Events.SendEvent (Events.Name.Session_Restore, new Dictionary<string, object> ());
			}

			/// <summary>
			/// Reads six attribution values saved in PlayerPrefs, each defaulting to an empty
			/// string. Because they are explicit parameters, they are sent even when empty, and
			/// they use fixed snake_case keys rather than Parameter names.
			/// </summary>
			public static void SendAttribution()
			{
				Events.SendEvent (Events.Name.Attribution, new Dictionary<string, object> {
					{"ad_group", PlayerPrefs.GetString ("attributionAdgroup", string.Empty)},
					{"campaign", PlayerPrefs.GetString ("attributionCampaign", string.Empty)},
					{"creative", PlayerPrefs.GetString ("attributionCreative", string.Empty)},
					{"network", PlayerPrefs.GetString ("attributionNetwork", string.Empty)},
					{"tracker_token", PlayerPrefs.GetString ("attributionTrackerToken", string.Empty)},
					{"tracker_name", PlayerPrefs.GetString ("attributionTrackerName", string.Empty)}
				});
			}
		}

		/// <summary>
		/// Events sent around app launch.
		/// </summary>
		public class Startup
		{
			/// <summary>
			/// push_id is sent even when null or empty, since only global values are filtered.
			/// </summary>
			public static void SendAppOpen(string source, string pushID)
			{
				Events.SendEvent (Events.Name.App_Open, new Dictionary<string, object>  {
					{Events.Parameter.Source.ToString().ToLower(), source}, 
					{Events.Parameter.Push_ID.ToString().ToLower(), pushID}
				});
			}

			public static void SendOxfordLogo()
			{
				Events.SendEvent (Events.Name.Oxford_logo, new Dictionary<string, object> ());
			}
		}

		/// <summary>
		/// Curriculum screen events. The medal senders put the medal name under the topic key, the
		/// same key SendCurriculumLesson uses for the lesson topic.
		/// </summary>
		public class Curriculum
		{
			/// <summary>
			/// The lesson topic goes under topic and lessonID under activity.
			/// </summary>
			public static void SendCurriculumLesson(string source, string lessonTopic, string lessonID)
			{
				Events.SendEvent (Events.Name.Curriculum_Lesson, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), source},
					{Events.Parameter.Topic.ToString().ToLower(), lessonTopic},
					{Events.Parameter.Activity.ToString().ToLower(), lessonID}
				});
			}

			/// <summary>
			/// medalName is sent under topic; there is no separate medal key.
			/// </summary>
			public static void SendCurriculumMedal(string source, string medalName)
			{
				Events.SendEvent (Events.Name.Curriculum_Medal, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), source},
					{Events.Parameter.Topic.ToString().ToLower(), medalName}
				});
			}

			public static void SendCurriculumPlusInfo(string source, string medalName)
			{
				Events.SendEvent (Events.Name.Curriculum_Plus_Info, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), source},
					{Events.Parameter.Topic.ToString().ToLower(), medalName}
				});
			}

			public static void SendCurriculumLessInfo(string source, string medalName)
			{
				Events.SendEvent (Events.Name.Curriculum_Less_Info, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), source},
					{Events.Parameter.Topic.ToString().ToLower(), medalName}
				});
			}

			public static void SendCurriculumBack(string source, string medalName)
			{
				Events.SendEvent (Events.Name.Curriculum_Back, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), source},
					{Events.Parameter.Topic.ToString().ToLower(), medalName}
				});
			}

			/// <summary>
			/// Sends only source; the trailing comma in the initializer has no effect.
			/// </summary>
			public static void SendCurriculumEnter(string source)
			{
				Events.SendEvent (Events.Name.Curriculum_Enter, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), source},
				});
			}

			public static void SendCurriculumExit(string source)
			{
				Events.SendEvent (Events.Name.Curriculum_Exit, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), source}
				});
			}
		}

		/// <summary>
		/// Material screen events.
		/// </summary>
		public class Material
		{
			public static void SendMaterialEnter(string source)
			{
				Events.SendEvent (Events.Name.Material_Enter, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), source}
				});
			}

			/// <summary>
			/// Shared Parental_Control event with source and a bool success.
			/// </summary>
			public static void SendMaterialParentalControl(string source, bool success)
			{
				Events.SendEvent (Events.Name.Parental_Control, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), source},
					{Events.Parameter.Success.ToString().ToLower(), success}
				});
			}

			/// <summary>
			/// duration is a preformatted string and success a bool.
			/// </summary>
			public static void SendMaterialLoad(string source, string duration, bool success)
			{
				Events.SendEvent (Events.Name.Material_Load, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), source},
					{Events.Parameter.Duration.ToString().ToLower(), duration},
					{Events.Parameter.Success.ToString().ToLower(), success}
				});
			}

			/// <summary>
			/// Reports the time spent as a string under duration.
			/// </summary>
			public static void SendMaterialExit(string source, string duration)
			{
				Events.SendEvent (Events.Name.Material_Exit, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), source},
					{Events.Parameter.Duration.ToString().ToLower(), duration}
				});
			}
		}

		/// <summary>
		/// Support screen events.
		/// </summary>
		public class Support
		{
			public static void SendSupportEnter(string source)
			{
				Events.SendEvent (Events.Name.Support_Enter, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), source}
				});
			}

			public static void SendSupportParentalControl(string source, bool success)
			{
				Events.SendEvent (Events.Name.Parental_Control, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), source},
					{Events.Parameter.Success.ToString().ToLower(), success}
				});
			}
		}

		/// <summary>
		/// Disk management screen events, each carrying only source.
		/// </summary>
		public class DiskManagement
		{
			public static void SendDiskManagementEnter(string source)
			{
				Events.SendEvent (Events.Name.DiskManagement_Enter, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), source}
				});
			}

			public static void SendDiskManagementExit(string source)
			{
				Events.SendEvent (Events.Name.DiskManagement_Exit, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), source}
				});
			}
		}
		/// <summary>
		/// Every sender here passes an empty dictionary, so these events carry only the global
		/// parameters.
		/// </summary>
		public class Offline
		{
			public static void SendLoginOffline()
			{
				Events.SendEvent (Events.Name.Login_Offline, new Dictionary<string, object> ());
			}

			public static void SendOfflineEnter()
			{
				Events.SendEvent (Events.Name.Offline_Enter, new Dictionary<string, object> ());
			}

			public static void SendOfflineTrialEnter()
			{
				Events.SendEvent (Events.Name.Offline_Trial_Enter, new Dictionary<string, object> ());
			}

			public static void SendOfflineTrialRetry()
			{
				Events.SendEvent (Events.Name.Offline_Trial_Retry, new Dictionary<string, object> ());
			}

			public static void SendOfflineTrialPremium()
			{
				Events.SendEvent (Events.Name.Offline_Trial_Premium, new Dictionary<string, object> ());
			}

			public static void SendOfflineTrialStart()
			{
				Events.SendEvent (Events.Name.Offline_Trial_Start, new Dictionary<string, object> ());
			}

			public static void SendOfflineTrialBackOnline()
			{
				Events.SendEvent (Events.Name.Offline_Trial_Back_Online, new Dictionary<string, object> ());
			}
		}

		/// <summary>
		/// Most senders here read their fields from the Subscription context when they run. A
		/// screen must set source, feature, activity, product, product_type, partner and platform,
		/// plus payment_screen, revenue, currency or reason where a sender uses them, before
		/// calling. SendSubscriptionRestore, SendSubscriptionTos and the Feedback_Different and
		/// Feedback_Thanks senders take arguments or send nothing instead.
		/// </summary>
		public class Subscription
		{
			/// <summary>
			/// Sends seven context fields, each lowercased and reported as none when unset.
			/// payment_screen is not among them, unlike the purchase click.
			/// </summary>
			public static void SendSubscriptionEnter()
			{
				Events.SendEvent (Events.Name.Subscription_Enter, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Source)},
					{Events.Parameter.Feature.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Feature)},
					{Events.Parameter.Activity.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Activity)},
					{Events.Parameter.Product.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Product)},
					{Events.Parameter.Product_type.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Product_type)},
					{Events.Parameter.Partner.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Partner)},
					{Events.Parameter.Platform.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Platform)}
				});
			}

			/// <summary>
			/// Same seven fields as the enter event, read again at call time.
			/// </summary>
			public static void SendSubscriptionExit()
			{
				Events.SendEvent (Events.Name.Subscription_Exit, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Source)},
					{Events.Parameter.Feature.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Feature)},
					{Events.Parameter.Activity.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Activity)},
					{Events.Parameter.Product.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Product)},
					{Events.Parameter.Product_type.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Product_type)},
					{Events.Parameter.Partner.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Partner)},
					{Events.Parameter.Platform.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Platform)}
				});
			}

			/// <summary>
			/// Adds payment_screen to the seven standard context fields.
			/// </summary>
			public static void SendPurchaseClick()
			{
				Events.SendEvent (Events.Name.Subscription_Purchase_Click, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Source)},
					{Events.Parameter.Feature.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Feature)},
					{Events.Parameter.Activity.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Activity)},
					{Events.Parameter.Product.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Product)},
					{Events.Parameter.Product_type.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Product_type)},
					{Events.Parameter.Partner.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Partner)},
					{Events.Parameter.PaymentScreen.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.PaymentScreen)},
					{Events.Parameter.Platform.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Platform)}
				});
			}

			/// <summary>
			/// No parameters of its own; only the globals are merged in.
			/// </summary>
			public static void SendSubscriptionTos()
			{
				Events.SendEvent (Events.Name.Subscription_tos, new Dictionary<string, object> ());
			}

			/// <summary>
			/// success is a string here, so consumers see text where most other Parental_Control
			/// senders send a bool. Every other field comes from the Subscription context.
			/// </summary>
			public static void SendSubscriptionParentalControl(string success)
			{
				Events.SendEvent (Events.Name.Parental_Control, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Source)},
					{Events.Parameter.Feature.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Feature)},
					{Events.Parameter.Activity.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Activity)},
					{Events.Parameter.Product.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Product)},
					{Events.Parameter.Product_type.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Product_type)},
					{Events.Parameter.Success.ToString().ToLower(), success},
					{Events.Parameter.Partner.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Partner)},
					{Events.Parameter.PaymentScreen.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.PaymentScreen)},
					{Events.Parameter.Platform.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Platform)}
				});
			}

			/// <summary>
			/// All values come from arguments and are sent as given, without lowercasing; partner
			/// and platform are not sent. game goes under activity and product_store_id under
			/// product.
			/// </summary>
			public static void SendSubscriptionRestore(string source, string feature, string game, string product_store_id, string product_type)
			{
				Events.SendEvent (Events.Name.Subscription_Restore, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), source},
					{Events.Parameter.Feature.ToString().ToLower(), feature},
					{Events.Parameter.Activity.ToString().ToLower(), game},
					{Events.Parameter.Product.ToString().ToLower(), product_store_id},
					{Events.Parameter.Product_type.ToString().ToLower(), product_type}
				});
			}

			/// <summary>
			/// Revenue and currency are also read from the context, so they go out as lowercased
			/// strings; a stored USD, for example, becomes usd.
			/// </summary>
			public static void SendSubscriptionPurchaseOK()
			{
				Events.SendEvent (Events.Name.Subscription_Purchase_OK, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Source)},
					{Events.Parameter.Feature.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Feature)},
					{Events.Parameter.Activity.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Activity)},
					{Events.Parameter.Product.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Product)},
					{Events.Parameter.Product_type.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Product_type)},
					{Events.Parameter.Revenue.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Revenue)},
					{Events.Parameter.Currency.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Currency)},
					{Events.Parameter.Partner.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Partner)},
					{Events.Parameter.PaymentScreen.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.PaymentScreen)},
					{Events.Parameter.Platform.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Platform)}
				});
			}

			/// <summary>
			/// Sends six context fields; platform and payment_screen are not included.
			/// </summary>
			public static void SendSubscriptionRetry()
			{
				Events.SendEvent (Events.Name.Subscription_Retry, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Source)},
					{Events.Parameter.Feature.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Feature)},
					{Events.Parameter.Activity.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Activity)},
					{Events.Parameter.Product.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Product)},
					{Events.Parameter.Product_type.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Product_type)},
					{Events.Parameter.Partner.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Partner)}
				});
			}

			/// <summary>
			/// Same seven fields as the enter event; payment_screen is not included.
			/// </summary>
			public static void SendPurchaseCancel()
			{
				Events.SendEvent (Events.Name.Subscription_Purchase_Cancel, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Source)},
					{Events.Parameter.Feature.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Feature)},
					{Events.Parameter.Activity.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Activity)},
					{Events.Parameter.Product.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Product)},
					{Events.Parameter.Product_type.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Product_type)},
					{Events.Parameter.Partner.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Partner)},
					{Events.Parameter.Platform.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Platform)}
				});
			}

			/// <summary>
			/// reason comes from the Subscription context rather than from an argument, so it must
			/// be set before this call.
			/// </summary>
			public static void SendFeedback()
			{
				Events.SendEvent (Events.Name.Subscription_Feedback, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Source)},
					{Events.Parameter.Feature.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Feature)},
					{Events.Parameter.Activity.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Activity)},
					{Events.Parameter.Product.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Product)},
					{Events.Parameter.Product_type.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Product_type)},
					{Events.Parameter.Partner.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Partner)},
					{Events.Parameter.Reason.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Reason)},
					{Events.Parameter.Platform.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Platform)}
				});
			}

			/// <summary>
			/// Seven standard context fields, with no reason.
			/// </summary>
			public static void SendFeedbackExpensiveEnter()
			{
				Events.SendEvent (Events.Name.Subscription_Feedback_Expensive_Enter, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Source)},
					{Events.Parameter.Feature.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Feature)},
					{Events.Parameter.Activity.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Activity)},
					{Events.Parameter.Product.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Product)},
					{Events.Parameter.Product_type.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Product_type)},
					{Events.Parameter.Partner.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Partner)},
					{Events.Parameter.Platform.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Platform)}
				});
			}

			/// <summary>
			/// reason comes from the caller and no context values are read.
			/// </summary>
			public static void SendFeedbackDifferent(string reason)
			{
				Events.SendEvent (Events.Name.Feedback_Different, new Dictionary<string, object> { 
					{Events.Parameter.Reason.ToString().ToLower(), reason}
				});
			}

			/// <summary>
			/// Sends only the global parameters.
			/// </summary>
			public static void SendFeedbackDifferentExit()
			{
				Events.SendEvent (Events.Name.Feedback_Different_Exit, new Dictionary<string, object> ());
			}

			public static void SendFeedbackThanks()
			{
				Events.SendEvent (Events.Name.Feedback_Thanks, new Dictionary<string, object> ());
			}

			/// <summary>
			/// Seven standard context fields, read at the moment the error screen is reported.
			/// </summary>
			public static void SendErrorEnter()
			{
				Events.SendEvent (Events.Name.Subscription_Error_Enter, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Source)},
					{Events.Parameter.Feature.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Feature)},
					{Events.Parameter.Activity.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Activity)},
					{Events.Parameter.Product.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Product)},
					{Events.Parameter.Product_type.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Product_type)},
					{Events.Parameter.Partner.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Partner)},
					{Events.Parameter.Platform.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Platform)}
				});
			}

			/// <summary>
			/// Seven standard context fields.
			/// </summary>
			public static void SendFeedbackEnter()
			{
				Events.SendEvent(Events.Name.Subscription_Feedback_Enter, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Source)},
					{Events.Parameter.Feature.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Feature)},
					{Events.Parameter.Activity.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Activity)},
					{Events.Parameter.Product.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Product)},
					{Events.Parameter.Product_type.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Product_type)},
					{Events.Parameter.Partner.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Partner)},
					{Events.Parameter.Platform.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Platform)}
				});
			}

			/// <summary>
			/// Seven standard context fields; the short event name is
			/// subscription_feedback_thx_enter.
			/// </summary>
			public static void SendFeedbackThanksEnter()
			{
				Events.SendEvent (Events.Name.Subscription_Feedback_Thx_Enter, new Dictionary<string, object>  {
					{Events.Parameter.Source.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Source)},
					{Events.Parameter.Feature.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Feature)},
					{Events.Parameter.Activity.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Activity)},
					{Events.Parameter.Product.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Product)},
					{Events.Parameter.Product_type.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Product_type)},
					{Events.Parameter.Partner.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Partner)},
					{Events.Parameter.Platform.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Platform)}
				});
			}

			/// <summary>
			/// Only source is read from the context.
			/// </summary>
			public static void SendSubscriptionWelcome()
			{
				Events.SendEvent (Events.Name.Subscription_Welcome, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Source)}
				});
			}

			/// <summary>
			/// Only source is read from the context.
			/// </summary>
			public static void SendSubscriptionUnlimitedExit()
			{
				Events.SendEvent (Events.Name.Subscription_Unlimited_Exit, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Source)}
				});
			}

			/// <summary>
			/// plan comes from the caller and is not lowercased, unlike source.
			/// </summary>
			public static void SendSubscriptionPlanSelect(string plan)
			{
				Events.SendEvent (Events.Name.Subscription_Plan_Select, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Source)},
					{Events.Parameter.Plan.ToString().ToLower(), plan}
				});
			}

			/// <summary>
			/// Only source is read from the context.
			/// </summary>
			public static void SendSubscriptionUnlimitedEnter()
			{
				Events.SendEvent (Events.Name.Subscription_Unlimited_Enter, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Source)}
				});
			}
		}

		/// <summary>
		/// General onboarding navigation events.
		/// </summary>
		public class OnBoardingGeneral
		{
			/// <summary>
			/// The literal key time matches Parameter.Time lowercased.
			/// </summary>
			public static void SendGeneralIntro(string time)
			{
				Events.SendEvent (Events.Name.General_Intro, new Dictionary<string, object> {
					{"time", time}
				});
			}

			/// <summary>
			/// from and to are sent as given.
			/// </summary>
			public static void SendOnBoardingBack(string from, string to)
			{
				Events.SendEvent (Events.Name.OnBoarding_Back, new Dictionary<string, object> {
					{Events.Parameter.From.ToString().ToLower(), from},
					{Events.Parameter.To.ToString().ToLower(), to}
				});
			}

			public static void SendOnboardingHome()
			{
				Events.SendEvent (Events.Name.OnBoarding_Home, new Dictionary<string, object> ());
			}
		}

		/// <summary>
		/// Signup flow events. Optional arguments default to empty strings, and those empty strings
		/// are still sent.
		/// </summary>
		public class OnBoardingSignup
		{
			/// <summary>
			/// The provider argument is sent under source, not under signup_provider.
			/// </summary>
			public static void SendSignupStart(string provider)
			{
				Events.SendEvent (Events.Name.Signup_Start, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), provider}
				});
			}

			/// <summary>
			/// The argument is sent under the person key.
			/// </summary>
			public static void SendSignupPerson(string source)
			{
				Events.SendEvent (Events.Name.Signup_Person, new Dictionary<string, object> {
					{Events.Parameter.Person.ToString().ToLower(), source}
				});
			}

			public static void SendEducatorCreateAccount()
			{
				Events.SendEvent (Events.Name.Educator_Create_Account, new Dictionary<string, object> ());
			}

			/// <summary>
			/// level and level_name are both sent as given.
			/// </summary>
			public static void SendSignupLevel(string level, string levelName)
			{
				Events.SendEvent (Events.Name.Signup_Level, new Dictionary<string, object> {
					{Events.Parameter.Level.ToString().ToLower(), level},
					{Events.Parameter.Level_Name.ToString().ToLower(), levelName}
				});
			}

			public static void SendSignupAge(string age)
			{
				Events.SendEvent (Events.Name.Signup_Age, new Dictionary<string, object> {
					{Events.Parameter.Age.ToString().ToLower(), age}
				});
			}

			public static void SendSignupGender(string gender)
			{
				Events.SendEvent (Events.Name.Signup_Gender, new Dictionary<string, object> {
					{Events.Parameter.Gender.ToString().ToLower(), gender}
				});
			}

			public static void SendSignupName(string name)
			{
				Events.SendEvent (Events.Name.Signup_Name, new Dictionary<string, object> {
					{Events.Parameter.Name.ToString().ToLower(), name}
				});
			}

			public static void CreatingProgramPassed()
			{
				Events.SendEvent (Events.Name.Signup_Creating_Program, new Dictionary<string, object> ());
			}

			public static void SendProgramCreated()
			{
				Events.SendEvent (Events.Name.Signup_Program_Created, new Dictionary<string, object> ());
			}

			/// <summary>
			/// reason defaults to an empty string, which is still sent because only global values
			/// are filtered.
			/// </summary>
			public static void SendSignupValidationFail(string provider, string reason = "")
			{
				Events.SendEvent (Events.Name.Signup_Validation_Fail, new Dictionary<string, object> {
					{Events.Parameter.Signup_Provider.ToString().ToLower(), provider},
					{Events.Parameter.Reason.ToString().ToLower(), reason}
				});
			}

			/// <summary>
			/// email and source default to empty strings and are always included.
			/// </summary>
			public static void SendSignupSent(string provider, string email = "", string source = "")
			{
				Events.SendEvent (Events.Name.Signup_Sent, new Dictionary<string, object> {
					{Events.Parameter.Signup_Provider.ToString().ToLower(), provider},
					{Events.Parameter.Email.ToString().ToLower(), email},
					{Events.Parameter.Source.ToString().ToLower(), source}
				});
			}

			/// <summary>
			/// success is a string here, not a bool.
			/// </summary>
			public static void SendSignupResult(string provider, string success, string source, string reason = "")
			{
				Events.SendEvent (Events.Name.Signup_Result, new Dictionary<string, object> {
					{Events.Parameter.Signup_Provider.ToString().ToLower(), provider},
					{Events.Parameter.Success.ToString().ToLower(), success},
					{Events.Parameter.Source.ToString().ToLower(), source},
					{Events.Parameter.Reason.ToString().ToLower(), reason}
				});
			}

			/// <summary>
			/// No dictionary, so the queued event carries only the globals and the log line and
			/// UXCam receive null.
			/// </summary>
			public static void SendSignupRecoverClick()
			{
				Events.SendEvent (Events.Name.Signup_Recover_Click);
			}

			public static void SendSignupRecoverSent(string email)
			{
				Events.SendEvent (Events.Name.Signup_Recover_Sent, new Dictionary<string, object> {
					{Events.Parameter.Email.ToString().ToLower(), email}
				});
			}

			public static void SignupFbClick()
			{
				Events.SendEvent (Events.Name.Signup_fb_click, new Dictionary<string, object> ());
			}

			/// <summary>
			/// signup_provider is fixed to fb for this Parental_Control variant.
			/// </summary>
			public static void SendFacebookSignupParentalControl(string source, bool success)
			{
				Events.SendEvent (Events.Name.Parental_Control, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), source},
					{Events.Parameter.Signup_Provider.ToString().ToLower(), "fb"},
					{Events.Parameter.Success.ToString().ToLower(), success}
				});
			}

			/// <summary>
			/// The time spent on the page goes under duration, as with the other two
			/// post-onboarding senders.
			/// </summary>
			public static void SendSignupPostOnBoardingMethod(string timeInPage)
			{
				Events.SendEvent (Events.Name.PostOnBoarding_Method, new Dictionary<string, object> {
					{Events.Parameter.Duration.ToString().ToLower(), timeInPage}
				});
			}

			public static void SendSignupPostOnBoardingHelp(string timeInPage)
			{
				Events.SendEvent (Events.Name.PostOnBoarding_Help, new Dictionary<string, object> {
					{Events.Parameter.Duration.ToString().ToLower(), timeInPage}
				});
			}

			public static void SendSignupPostOnBoardingBasic(string timeInPage)
			{
				Events.SendEvent (Events.Name.PostOnBoarding_Basic, new Dictionary<string, object> {
					{Events.Parameter.Duration.ToString().ToLower(), timeInPage}
				});
			}
		}

		/// <summary>
		/// Login flow events. source defaults to login where it is optional.
		/// </summary>
		public class OnBoardingLogin
		{
			public static void SendLoginStart(string source)
			{
				Events.SendEvent (Events.Name.Login_Start, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), source}
				});
			}

			public static void SendLoginValidationFail(string provider, string reason = "")
			{
				Events.SendEvent (Events.Name.Login_Validation_Fail, new Dictionary<string, object> {
					{Events.Parameter.Login_Provider.ToString().ToLower(), provider},
					{Events.Parameter.Reason.ToString().ToLower(), reason}
				});
			}

			/// <summary>
			/// source defaults to login and email to an empty string; login_type has no default.
			/// </summary>
			public static void SendLoginSent(string provider, string login_type, string email = "", string source = "login")
			{
				Events.SendEvent (Events.Name.Login_Sent, new Dictionary<string, object> {
					{Events.Parameter.Login_Provider.ToString().ToLower(), provider},
					{Events.Parameter.Email.ToString().ToLower(), email},
					{Events.Parameter.Login_Type.ToString().ToLower(), login_type},
					{Events.Parameter.Source.ToString().ToLower(), source}
				});
			}

			/// <summary>
			/// The positional order is provider, success, login_type, reason, source. This differs
			/// from SendLoginSent, where email comes before source, so callers must match each
			/// signature separately.
			/// </summary>
			public static void SendLoginResult(string provider, string success, string login_type, string reason = "", string source = "login")
			{
				Events.SendEvent (Events.Name.Login_Result, new Dictionary<string, object> {
					{Events.Parameter.Login_Provider.ToString().ToLower(), provider},
					{Events.Parameter.Success.ToString().ToLower(), success},
					{Events.Parameter.Reason.ToString().ToLower(), reason},
					{Events.Parameter.Source.ToString().ToLower(), source},
					{Events.Parameter.Login_Type.ToString().ToLower(), login_type}
				});
			}


			/// <summary>
			/// No dictionary; only the globals reach the queued event.
			/// </summary>
			public static void SendLoginRecoverClick()
			{
				Events.SendEvent (Events.Name.Login_Recover_Click);
			}

			public static void SendLoginRecoverSent(string email)
			{
				Events.SendEvent (Events.Name.Login_Recover_Sent, new Dictionary<string, object> {
					{Events.Parameter.Email.ToString().ToLower(), email}
				});
			}

			/// <summary>
			/// login_provider is fixed to fb for this Parental_Control variant.
			/// </summary>
			public static void SendFacebookLoginParentalControl(string source, bool success)
			{
				Events.SendEvent (Events.Name.Parental_Control, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), source},
					{Events.Parameter.Login_Provider.ToString().ToLower(), "fb"},
					{Events.Parameter.Success.ToString().ToLower(), success}
				});
			}

			public static void LoginFbClick()
			{
				Events.SendEvent (Events.Name.Login_Fb_click, new Dictionary<string, object> ());
			}
		}

		/// <summary>
		/// Launcher and activity events. Some senders read source from the Launcher or Activity
		/// context; the rest take it from the caller.
		/// </summary>
		public class Home
		{
			/// <summary>
			/// source is read from the Launcher context, while mode is the caller's argument and is
			/// not lowercased.
			/// </summary>
			public static void SendLauncherEnter(string mode)
			{
				Events.SendEvent (Events.Name.Launcher_Enter, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), Events.GetContextParam (Events.Context.Launcher, Events.Parameter.Source)},
					{Events.Parameter.Mode.ToString().ToLower(), mode}
				});
			}

			/// <summary>
			/// topic and method are sent as given.
			/// </summary>
			public static void SendTopicSelect(string topicID, string method)
			{
				Events.SendEvent (Events.Name.Topic_Select, new Dictionary<string, object> {
					{Events.Parameter.Topic.ToString().ToLower(), topicID},
					{Events.Parameter.Method.ToString().ToLower(), method}
				});
			}

			/// <summary>
			/// Five caller values sent as given, with no context lookup.
			/// </summary>
			public static void SendActivityOpenGift(string activity, string type, string category, string topic, string partner)
			{
				Events.SendEvent (Events.Name.Activity_Open_Gift, new Dictionary<string, object> {
					{Events.Parameter.Activity.ToString().ToLower(), activity},
					{Events.Parameter.Type.ToString().ToLower(), type},
					{Events.Parameter.Category.ToString().ToLower(), category},
					{Events.Parameter.Topic.ToString().ToLower(), topic},
					{Events.Parameter.Partner.ToString().ToLower(), partner}
				});
			}

			/// <summary>
			/// feature is fixed to parents.
			/// </summary>
			public static void SendParentsParentalControl(string source, bool success)
			{
				Events.SendEvent (Events.Name.Parental_Control, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), source}, 
					{Events.Parameter.Feature.ToString().ToLower(), "parents"}, 
					{Events.Parameter.Success.ToString().ToLower(), success}
				});
			}

			/// <summary>
			/// feature is fixed to activity.
			/// </summary>
			public static void SendActivityParentalControl(string source, bool success)
			{
				Events.SendEvent (Events.Name.Parental_Control, new Dictionary<string, object>{
					{Events.Parameter.Source.ToString().ToLower(), source},
					{Events.Parameter.Feature.ToString().ToLower(), "activity"},
					{Events.Parameter.Success.ToString().ToLower(), success}
				});
			}

			/// <summary>
			/// source is read from the Activity context and the rest come from the caller. autoplay
			/// defaults to false and is boxed as a bool; the trailing true is the same value as the
			/// default incPosition.
			/// </summary>
			public static void SendActivityEnter(string activity, string type, string category, string topic, string partner, bool autoplay = false)
			{
				Events.SendEvent (Events.Name.Activity_Enter, new Dictionary<string, object> {
					{Events.Parameter.Activity.ToString().ToLower(), activity},
					{Events.Parameter.Type.ToString().ToLower(), type},
					{Events.Parameter.Category.ToString().ToLower(), category},
					{Events.Parameter.Topic.ToString().ToLower(), topic},
					{Events.Parameter.Partner.ToString().ToLower(), partner},
					{Events.Parameter.Autoplay.ToString().ToLower(), autoplay},
					{Events.Parameter.Source.ToString().ToLower(), Events.GetContextParam (Events.Context.Activity, Events.Parameter.Source)}
				}, true);
				
			}

			/// <summary>
			/// alwaysDownload is sent under the automatic key, as a bool.
			/// </summary>
			public static void SendActivityDownload(string activity, string type, string category, string topic, bool alwaysDownload, string partner)
			{
				Events.SendEvent (Events.Name.Activity_Download, new Dictionary<string, object> {
					{Events.Parameter.Activity.ToString().ToLower(), activity},
					{Events.Parameter.Type.ToString().ToLower(), type},
					{Events.Parameter.Category.ToString().ToLower(), category},
					{Events.Parameter.Topic.ToString().ToLower(), topic},
					{Events.Parameter.Automatic.ToString().ToLower(), alwaysDownload},
					{Events.Parameter.Partner.ToString().ToLower(), partner}
				});
				
			}

			/// <summary>
			/// Unlike SendActivityEnter, source is an argument here rather than read from the
			/// Activity context. objectivesInfo is placed in the payload as a Hashtable, the flags
			/// as bools, and durations, weights and levels as strings.
			/// </summary>
			public static void SendActivityExit(string activity, string type, string category, string topic, string duration, string childLevel, bool completed, 
				string totalGoals, string loadingTime, Hashtable objectivesInfo, bool activityLoaded, string partner, bool playlistElement, string playlistWeight, 
				string previewDuration, bool autoplayed, string source)
			{
				Events.SendEvent (Events.Name.Activity_Exit, new Dictionary<string, object>  {
					{Events.Parameter.Activity.ToString().ToLower(), activity},
					{Events.Parameter.Type.ToString().ToLower(), type},
					{Events.Parameter.Category.ToString().ToLower(), category},
					{Events.Parameter.Topic.ToString().ToLower(), topic},
					{Events.Parameter.Duration.ToString().ToLower(), duration},
					{Events.Parameter.Child_Level.ToString().ToLower(), childLevel},
					{Events.Parameter.Completed.ToString().ToLower(), completed},
					{Events.Parameter.Total_Goals.ToString().ToLower(), totalGoals},
					{Events.Parameter.Loading_Time.ToString().ToLower(), loadingTime},
					{Events.Parameter.Objectives.ToString().ToLower(), objectivesInfo},
					{Events.Parameter.Activity_Loaded.ToString().ToLower(), activityLoaded},
					{Events.Parameter.Partner.ToString().ToLower(), partner},
					{Events.Parameter.PlaylistElement.ToString().ToLower(), playlistElement},
					{Events.Parameter.PlaylistWeight.ToString().ToLower(), playlistWeight},
					{Events.Parameter.PreviewDuration.ToString().ToLower(), previewDuration},
					{Events.Parameter.Autoplay.ToString().ToLower(), autoplayed},
					{Events.Parameter.Source.ToString().ToLower(), source}
				});
			}
			
			/// <summary>
			/// locked is boxed as a bool, and source is read from the Activity context as in
			/// SendActivityEnter.
			/// </summary>
			public static void SendActivitySelect (
				string activity, 
				string type, 
				string category, 
				string topic, 
				string partner, 
				bool locked
			)
			{
				Events.SendEvent (Events.Name.Activity_Select, new Dictionary<string, object>  {
					{Events.Parameter.Activity.ToString().ToLower(), activity},
					{Events.Parameter.Type.ToString().ToLower(), type},
					{Events.Parameter.Category.ToString().ToLower(), category},
					{Events.Parameter.Topic.ToString().ToLower(), topic},
					{Events.Parameter.Partner.ToString().ToLower(), partner},
					{Events.Parameter.Locked.ToString().ToLower(), locked},
					{Events.Parameter.Source.ToString().ToLower(), Events.GetContextParam (Events.Context.Activity, Events.Parameter.Source)}
				});
			}

			/// <summary>
			/// mode is sent as given.
			/// </summary>
			public static void SendActivityAudiobookMode(string activity, string mode)
			{
				Events.SendEvent (Events.Name.Audiobook_Mode, new Dictionary<string, object>  {
					{Events.Parameter.Activity.ToString().ToLower(), activity},
					{Events.Parameter.Mode.ToString().ToLower(), mode}
				});
			}
			
		}

		/// <summary>
		/// Forced-update prompt events.
		/// </summary>
		public class ForceUpdate
		{
			/// <summary>
			/// The required version is sent under version_required.
			/// </summary>
			public static void ForceUpdateDisplay(string minimunVersionRequired)
			{
				Events.SendEvent (Events.Name.Force_Update_Display, new Dictionary<string, object> {
					{Events.Parameter.Version_Required.ToString().ToLower(), minimunVersionRequired}
				});
			}

			public static void ForceUpdateClick(string minimunVersionRequired)
			{
				Events.SendEvent (Events.Name.Force_Update_Click, new Dictionary<string, object> {
					{Events.Parameter.Version_Required.ToString().ToLower(), minimunVersionRequired}
				});
			}
		}

		/// <summary>
		/// Load timing events.
		/// </summary>
		public class Stats
		{
			/// <summary>
			/// The loading time goes under time, and the device comes from ContextAPI.deviceModel
			/// rather than from Unity's SystemInfo as in Logs.
			/// </summary>
			public static void SendLoadingTime(string source, string loadingTime)
			{
				Events.SendEvent (Events.Name.Load_Time, new Dictionary<string, object> {
					{Events.Parameter.Time.ToString().ToLower(), loadingTime},
					{Events.Parameter.Device.ToString().ToLower(), ContextAPI.deviceModel},
					{Events.Parameter.Source.ToString().ToLower(), source}
				});
			}
		}

		/// <summary>
		/// Reports screen events. The parental control and load senders take success as a string.
		/// </summary>
		public class Reports
		{
			public static void SendReportsEnter(string source)
			{
				Events.SendEvent (Events.Name.Reports_Enter, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), source}
				});
			}

			public static void SendReportsParentalControl(string source, string success)
			{
				Events.SendEvent (Events.Name.Parental_Control, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), source},
					{Events.Parameter.Success.ToString().ToLower(), success}
				});
			}

			public static void SendReportsLoad(string source, string duration, string success)
			{
				Events.SendEvent (Events.Name.Reports_Load, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), source},
					{Events.Parameter.Duration.ToString().ToLower(), duration},
					{Events.Parameter.Success.ToString().ToLower(), success}
				});
			}

			public static void SendReportsExit(string source, string duration)
			{
				Events.SendEvent (Events.Name.Reports_Exit, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), source},
					{Events.Parameter.Duration.ToString().ToLower(), duration}
				});
			}
		}

		/// <summary>
		/// Rate-us flow events. Each result goes under its own key: outcome, give_feedback or
		/// review_app.
		/// </summary>
		public class RateUs
		{
			public static void SendRateUsEnter(string source)
			{
				Events.SendEvent (Events.Name.RateUs_Enter, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), source}
				});
			}
			
			public static void SendRateUsResult(string result, string source)
			{
				Events.SendEvent (Events.Name.RateUs_Result, new Dictionary<string, object> {
					{Events.Parameter.Outcome.ToString().ToLower(), result},
					{Events.Parameter.Source.ToString().ToLower(), source}
				});
			}

			public static void SendRateUsFeedbackEnter(string source)
			{
				Events.SendEvent (Events.Name.RateUs_Feedback_Enter, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), source}
				});
			}

			public static void SendRateUsFeedbackResult(string result, string source)
			{
				Events.SendEvent (Events.Name.RateUs_Feedback_Result, new Dictionary<string, object> {
					{Events.Parameter.Give_Feedback.ToString().ToLower(), result},
					{Events.Parameter.Source.ToString().ToLower(), source}
				});
			}

			public static void SendRateUsThanksEnter(string source)
			{
				Events.SendEvent (Events.Name.RateUs_Thanks_Enter, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), source}
				});
			}

			public static void SendRateUsThanksResult(string result, string source)
			{
				Events.SendEvent (Events.Name.RateUs_Thanks_Result, new Dictionary<string, object> {
					{Events.Parameter.Review_App.ToString().ToLower(), result},
					{Events.Parameter.Source.ToString().ToLower(), source}
				});
			}
			
			/// <summary>
			/// Shared Parental_Control event with a bool success.
			/// </summary>
			public static void SendRateUsFeedbackParentalControl(string source, bool success)
			{
				Events.SendEvent (Events.Name.Parental_Control, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), source}, 
					{Events.Parameter.Success.ToString().ToLower(), success}
				});
			}
			
			public static void SendRateUsThanksParentalControl(string source, bool success)
			{
				Events.SendEvent (Events.Name.Parental_Control, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), source}, 
					{Events.Parameter.Success.ToString().ToLower(), success}
				});
			}
		}

		/// <summary>
		/// Push permission prompt events.
		/// </summary>
		public class Notification
		{
			/// <summary>
			/// No dictionary; only the globals reach the queued event.
			/// </summary>
			public static void SendPushEnter()
			{
				Events.SendEvent (Events.Name.Push_Enter);
			}

			public static void SendPushResult(string result)
			{
				Events.SendEvent (Events.Name.Push_Result, new Dictionary<string, object> {
					{Events.Parameter.Outcome.ToString().ToLower(), result}
				});
			}
		}
		
		/// <summary>
		/// Sends the opened push's ID under push_id.
		/// </summary>
		public class PushNotification
		{
			public static void PushOpen(string pushID)
			{
				Events.SendEvent (Events.Name.Push_Open, new Dictionary<string, object> {
					{Events.Parameter.Push_ID.ToString().ToLower(), pushID}
				});
			}
		}

		/// <summary>
		/// Declared static, unlike the other nested classes; it holds only static senders.
		/// </summary>
		public static class Share
		{
			public static void SendShareEnter()
			{
				Events.SendEvent (Events.Name.Share_Enter);
			}

			/// <summary>
			/// The provider goes under share_provider.
			/// </summary>
			public static void SendShareSent(string provider)
			{
				Events.SendEvent (Events.Name.Share_Sent, new Dictionary<string, object> {
					{Events.Parameter.Share_Provider.ToString().ToLower(), provider}
				});
			}

			/// <summary>
			/// shared is a string here, whereas Referral.Exit sends a bool under the same key.
			/// </summary>
			public static void SendShareExit(string shared)
			{
				Events.SendEvent (Events.Name.Share_Exit, new Dictionary<string, object> {
					{Events.Parameter.Shared.ToString().ToLower(), shared}
				});
			}
		}

		/// <summary>
		/// Learning gears screen events; the lesson goes under activity.
		/// </summary>
		public class LearningGears
		{
			public static void SendLearningGearsEnter(string lesson, string source)
			{
				Events.SendEvent (Events.Name.Learning_Gears_Enter, new Dictionary<string, object> {
					{Events.Parameter.Activity.ToString().ToLower(), lesson},
					{Events.Parameter.Source.ToString().ToLower(), source}
				});
			}

			public static void SendLearningGearsExit(string activity, string source)
			{
				Events.SendEvent (Events.Name.Learning_Gears_Exit, new Dictionary<string, object> {
					{Events.Parameter.Activity.ToString().ToLower(), activity},
					{Events.Parameter.Source.ToString().ToLower(), source}
				});
			}
		}
		



		/// <summary>
		/// Each sender passes no dictionary, so the queued events carry only the global parameters.
		/// SendSALauncherEnter shares launcher_enter with Home.SendLauncherEnter but sends no
		/// source or mode.
		/// </summary>
		public class StandAlone
		{
			public static void SendSALauncherEnter()
			{
				Events.SendEvent (Events.Name.Launcher_Enter);
			}

			public static void SendSALauncherExit()
			{
				Events.SendEvent (Events.Name.Launcher_Exit);
			}

			public static void SendSAUpgradeEnter()
			{
				Events.SendEvent (Events.Name.Upgrade_Enter);
			}

			public static void SendSAUpgradeClick()
			{
				Events.SendEvent (Events.Name.Upgrade_Click);
			}
		}

		/// <summary>
		/// Teaser screen events.
		/// </summary>
		public class Teaser
		{

			public static void SendTeaserEnter(string source, string feature, string activity)
			{
				Events.SendEvent (Events.Name.Teaser_Enter, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), source},
					{Events.Parameter.Feature.ToString().ToLower(), feature},
					{Events.Parameter.Activity.ToString().ToLower(), activity}
				});
			}

			/// <summary>
			/// activity and partner default to empty strings and are still sent.
			/// </summary>
			public static void SendTeaserExit(string source, string feature, string activity="", string partner="")
			{
				Events.SendEvent (Events.Name.Teaser_Exit, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), source},
					{Events.Parameter.Feature.ToString().ToLower(), feature},
					{Events.Parameter.Activity.ToString().ToLower(), activity},
					{Events.Parameter.Partner.ToString().ToLower(), partner}
				});
			}

		}

		/// <summary>
		/// Referral events.
		/// </summary>
		public class Referral
		{
			public static void SendReferralEnter(string source, string feature)
			{
				Events.SendEvent (Events.Name.Referral_Enter, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), source},
					{Events.Parameter.Feature.ToString().ToLower(), feature}
				});
			}

			/// <summary>
			/// shared is boxed as a bool.
			/// </summary>
			public static void Exit(bool shared, string source, string feature)
			{
				Events.SendEvent (Events.Name.Referral_Exit, new Dictionary<string, object> {
					{Events.Parameter.Shared.ToString().ToLower(), shared},
					{Events.Parameter.Source.ToString().ToLower(), source},
					{Events.Parameter.Feature.ToString().ToLower(), feature}
				});
			}

			/// <summary>
			/// The provider goes under referral_provider, not share_provider.
			/// </summary>
			public static void SendShareSent(string provider, string source)
			{
				Events.SendEvent (Events.Name.Referral_Sent, new Dictionary<string, object> {
					{Events.Parameter.Referral_Provider.ToString().ToLower(), provider},
					{Events.Parameter.Source.ToString().ToLower(), source}
				});
			}

			public static void SendReferredUserEnter()
			{
				Events.SendEvent (Events.Name.Referred_User_Enter, new Dictionary<string, object> ());
			}

			public static void SendReferredUserExit()
			{
				Events.SendEvent (Events.Name.Referred_User_Exit, new Dictionary<string, object> ());
			}
		}

		/// <summary>
		/// Permission prompt events during signup.
		/// </summary>
		public class Permission
		{
			public static void SendPermissionlEnter()
			{
				Events.SendEvent (Events.Name.Signup_Permissions_Enter, new Dictionary<string, object> ());
			}

			/// <summary>
			/// The flag goes under give_permission as a bool.
			/// </summary>
			public static void SendPermissionSent(bool success)
			{
				Events.SendEvent (Events.Name.Signup_Permissions_Sent, new Dictionary<string, object>  {
					{Events.Parameter.Give_Permission.ToString().ToLower(), success}
				});
			}

			public static void SendPermissionResult(bool success)
			{
				Events.SendEvent (Events.Name.Signup_Permissions_Result, new Dictionary<string, object> {
					{Events.Parameter.Success.ToString().ToLower(), success}
				});
			}

		}

		/// <summary>
		/// Each sender passes incPosition false and adds device_model, platform and version to the
		/// payload. data is turned into a string, and null becomes an empty string.
		/// </summary>
		public class Logs
		{
			public static void SendLogError(string name, object data)
			{
				Events.SendEvent (Events.Name.Log_Error, new Dictionary<string, object> {
					{"error_name", name},
					{"error_data", data != null ? data.ToString() : string.Empty},
					{"device_model", SystemInfo.deviceModel},
					{"platform", Application.platform.ToString ()},
					{"version", ContextAPI.versionCode}
				}, false);
			}

			/// <summary>
			/// Uses the same error_name and error_data keys as SendLogError, even for informational
			/// entries.
			/// </summary>
			public static void SendLogInfo(string name, object data)
			{
				Events.SendEvent (Events.Name.Log_Info, new Dictionary<string, object> {
					{"error_name", name},
					{"error_data", data != null ? data.ToString() : string.Empty},
					{"device_model", SystemInfo.deviceModel},
					{"platform", Application.platform.ToString ()},
					{"version", ContextAPI.versionCode}
				}, false);
			}

			/// <summary>
			/// Uses log_name and log_data instead of the error keys.
			/// </summary>
			public static void SendLog(string name, object data)
			{
				Events.SendEvent (Events.Name.Log, new Dictionary<string, object> {
					{"log_name", name},
					{"log_data", data != null ? data.ToString () : string.Empty},
					{"device_model", SystemInfo.deviceModel},
					{"platform", Application.platform.ToString ()},
					{"version", ContextAPI.versionCode}
				}, false);
			}
		}

		/// <summary>
		/// Parents area events. SendEnter reads source from the ForParents context; the other
		/// senders take it as an argument.
		/// </summary>
		public class ForParents
		{
			public static void SendEnter()
			{
				Events.SendEvent (Events.Name.Parents_Enter, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), Events.GetContextParam (Events.Context.ForParents, Events.Parameter.Source)}
				});
			}

			/// <summary>
			/// Empty dictionary, so only the globals are sent.
			/// </summary>
			public static void SendExit()
			{
				Events.SendEvent (Events.Name.Parents_exit, new Dictionary<string, object> ());
			}

			public static void SendProfileEnter(string source)
			{
				Events.SendEvent (Events.Name.Profile_Enter, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), source}
				});
			}

			/// <summary>
			/// Sends the same reports_enter event as Reports.SendReportsEnter.
			/// </summary>
			public static void SendReportsEnter(string source)
			{
				Events.SendEvent (Events.Name.Reports_Enter, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), source}
				});
			}

			/// <summary>
			/// Sends learning_gears_enter, the same event as LearningGears.SendLearningGearsEnter.
			/// </summary>
			public static void SendLearningGears(string source, string activity)
			{
				Events.SendEvent (Events.Name.Learning_Gears_Enter, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), source},
					{Events.Parameter.Activity.ToString().ToLower(), activity}
				});
			}

			/// <summary>
			/// Same event as Curriculum.SendCurriculumEnter.
			/// </summary>
			public static void SendCurriculumEnter(string source)
			{
				Events.SendEvent (Events.Name.Curriculum_Enter, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), source}
				});
			}

			public static void SendMethodEnter(string source)
			{
				Events.SendEvent (Events.Name.Method_enter, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), source}
				});
			}

			/// <summary>
			/// Same event as Support.SendSupportEnter.
			/// </summary>
			public static void SendSupportEnter(string source)
			{
				Events.SendEvent (Events.Name.Support_Enter, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), source}
				});
			}
		}

		/// <summary>
		/// Favorites events.
		/// </summary>
		public class Favorites
		{

			public static void SendFavoritesEnter()
			{
				Events.SendEvent (Events.Name.Favorites_Enter, new Dictionary<string, object> ());
			}

			/// <summary>
			/// activity and partner are sent as given.
			/// </summary>
			public static void SendFavoriteActivityAdded(string activity, string partner)
			{
				Events.SendEvent (Events.Name.Favorite_Activity_Added, new Dictionary<string, object> {
					{Events.Parameter.Activity.ToString().ToLower(), activity},
					{Events.Parameter.Partner.ToString().ToLower(), partner}
				});
			}

			public static void SendFavoriteActivityRemoved(string activity, string partner)
			{
				Events.SendEvent (Events.Name.Favorite_Activity_Removed, new Dictionary<string, object> {
					{Events.Parameter.Activity.ToString().ToLower(), activity},
					{Events.Parameter.Partner.ToString().ToLower(), partner}
				});
			}
		}

		/// <summary>
		/// Purchase events for the galrotro flow. Product and product_type both receive productID.
		/// </summary>
		public class Galrotro
		{
			public static void SendEnterGalrotro()
			{
				Events.SendEvent (Events.Name.Subscription_Galrotro_enter, new Dictionary<string, object> ());
			}

			public static void SendBackGalrotro()
			{
				Events.SendEvent (Events.Name.Subscription_Galrotro_exit, new Dictionary<string, object> ());
			}

			/// <summary>
			/// platform and payment_screen are fixed to galrotro; source, feature, activity and
			/// partner come from the Subscription context.
			/// </summary>
			public static void SendSubscriptionPurchaseClick(string productID)
			{
				Events.SendEvent (Events.Name.Subscription_Purchase_Click, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Source)},
					{Events.Parameter.Feature.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Feature)},
					{Events.Parameter.Activity.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Activity)},
					{Events.Parameter.Product.ToString().ToLower(), productID},
					{Events.Parameter.Product_type.ToString().ToLower(), productID},
					{Events.Parameter.Partner.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Partner)},
					{Events.Parameter.Platform.ToString().ToLower(), "galrotro"},
					{Events.Parameter.PaymentScreen.ToString().ToLower(), "galrotro"}
				});
			}

			/// <summary>
			/// activity is read from the Activity context while the other read fields come from
			/// Subscription. platform is Config.platform.ToString(), which is not lowercased.
			/// </summary>
			public static void SendParentalControl(string success, string productID)
			{
				Events.SendEvent (Events.Name.Parental_Control, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Source)},
					{Events.Parameter.Feature.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Feature)},
					{Events.Parameter.Activity.ToString().ToLower(), Events.GetContextParam (Events.Context.Activity, Events.Parameter.Activity)},
					{Events.Parameter.Product.ToString().ToLower(), productID},
					{Events.Parameter.Product_type.ToString().ToLower(), productID},
					{Events.Parameter.Success.ToString().ToLower(), success},
					{Events.Parameter.Partner.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Partner)},
					{Events.Parameter.Platform.ToString().ToLower(), Config.platform.ToString()},
					{Events.Parameter.PaymentScreen.ToString().ToLower(), "galrotro"}
				});
			}

			/// <summary>
			/// activity comes from the Activity context. revenue and currency are the caller's
			/// strings, sent without lowercasing, and platform comes from Config.platform.
			/// </summary>
			public static void SendSubscriptionPurchaseOK(string productID, string priceTotal, string currencyCode)
			{
				Events.SendEvent (Events.Name.Subscription_Purchase_OK, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Source)},
					{Events.Parameter.Feature.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Feature)},
					{Events.Parameter.Activity.ToString().ToLower(), Events.GetContextParam (Events.Context.Activity, Events.Parameter.Activity)},
					{Events.Parameter.Product.ToString().ToLower(), productID},
					{Events.Parameter.Product_type.ToString().ToLower(), productID},
					{Events.Parameter.Revenue.ToString().ToLower(), priceTotal},
					{Events.Parameter.Currency.ToString().ToLower(), currencyCode},
					{Events.Parameter.Partner.ToString().ToLower(), Events.GetContextParam (Events.Context.Subscription, Events.Parameter.Partner)},
					{Events.Parameter.Platform.ToString().ToLower(), Config.platform.ToString()},
					{Events.Parameter.PaymentScreen.ToString().ToLower(), "galrotro"}
				});
			}

			/// <summary>
			/// Sends galrotro_cancel_sent with only the globals.
			/// </summary>
			public static void SendGalrotroManagementClick()
			{
				Events.SendEvent (Events.Name.Galrotro_Cancel_Sent, new Dictionary<string, object> ());
			}

			/// <summary>
			/// success is boxed as a bool.
			/// </summary>
			public static void SendGalrotroCancelResult(bool success)
			{
				Events.SendEvent (Events.Name.Galrotro_Cancel_Result, new Dictionary<string, object>  {
					{Events.Parameter.Success.ToString().ToLower(), success}
				});
			}

			public static void SendGalrotroCancelExit()
			{
				Events.SendEvent (Events.Name.Galrotro_Cancel_Exit, new Dictionary<string, object> ());
			}
		}

		/// <summary>
		/// History screen events; source is read from the History context.
		/// </summary>
		public class History
		{
			public static void SendHistoryEnter()
			{
				Events.SendEvent (Events.Name.History_Enter, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), Events.GetContextParam (Events.Context.History, Events.Parameter.Source)}
				});
			}

			public static void SendHistoryExit()
			{
				Events.SendEvent (Events.Name.History_Exit, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), Events.GetContextParam (Events.Context.History, Events.Parameter.Source)}
				});
			}
		}

		/// <summary>
		/// Tutorial events.
		/// </summary>
		public class Tutorial
		{
			/// <summary>
			/// source is read from the History context, not a tutorial context.
			/// </summary>
			public static void SendTutorialEnter()
			{
				Events.SendEvent (Events.Name.Tutorial_Enter, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), Events.GetContextParam (Events.Context.History, Events.Parameter.Source)}
				});
			}

			/// <summary>
			/// completed is boxed as a bool.
			/// </summary>
			public static void SendTutorialExit(string activity, string duration, bool completed)
			{
				Events.SendEvent (Events.Name.Tutorial_Exit, new Dictionary<string, object> {
					{Events.Parameter.Activity.ToString().ToLower(), activity},
					{Events.Parameter.Duration.ToString().ToLower(), duration},
					{Events.Parameter.Completed.ToString().ToLower(), completed}
				});
			}
		}

		/// <summary>
		/// Sends the deep link ID under deeplink_id.
		/// </summary>
		public class Deeplink
		{
			public static void DeeplinkOpen(string deeplinkID)
			{
				Events.SendEvent (Events.Name.Deeplink_Open, new Dictionary<string, object> {
					{Events.Parameter.Deeplink_ID.ToString().ToLower(), deeplinkID}
				});
			}
		}

		/// <summary>
		/// Sends only the globals.
		/// </summary>
		public class NewContent
		{
			public static void SendNewContentEnter()
			{
				Events.SendEvent (Events.Name.NewContent_Enter, new Dictionary<string, object> ());
			}
		}

		/// <summary>
		/// feature is fixed to lklive in the parental control sender; the other senders read source
		/// from the LKLive context.
		/// </summary>
		public class LKLiveScheduling
		{
			public static void SendParentalControl(string source, bool success)
			{
				Events.SendEvent (Events.Name.Parental_Control, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), source}, 
					{Events.Parameter.Feature.ToString().ToLower(), "lklive"}, 
					{Events.Parameter.Success.ToString().ToLower(), success}
				});
			}

			public static void SendEnter()
			{
				Events.SendEvent (Events.Name.Live_Enter, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), Events.GetContextParam (Events.Context.LKLive, Events.Parameter.Source)}
				});
			}

			public static void SendExit()
			{
				Events.SendEvent (Events.Name.Live_Exit, new Dictionary<string, object>  {
					{Events.Parameter.Source.ToString().ToLower(), Events.GetContextParam (Events.Context.LKLive, Events.Parameter.Source)}
				});
			}

			public static void SendMoreInfo()
			{
				Events.SendEvent (Events.Name.Live_More_Info, new Dictionary<string, object>  {
					{Events.Parameter.Source.ToString().ToLower(), Events.GetContextParam (Events.Context.LKLive, Events.Parameter.Source)}
				});
			}

			/// <summary>
			/// video_shown is boxed as a bool.
			/// </summary>
			public static void SendTrial(bool videoShown)
			{
				Events.SendEvent (Events.Name.Live_Schedule_Trial, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), Events.GetContextParam (Events.Context.LKLive, Events.Parameter.Source)},
					{Events.Parameter.Video_Shown.ToString().ToLower(), videoShown}
				});
			}
		}

		/// <summary>
		/// Both senders read activity, type, category, topic and partner from the MinigameTest
		/// context.
		/// </summary>
		public class MinigameTestEV
		{
			public static void SendTestEnter()
			{
				Events.SendEvent(Events.Name.Test_Enter, new Dictionary<string, object> {
					{Events.Parameter.Activity.ToString().ToLower(), Events.GetContextParam (Events.Context.MinigameTest, Events.Parameter.Activity)},
					{Events.Parameter.Type.ToString().ToLower(), Events.GetContextParam (Events.Context.MinigameTest, Events.Parameter.Type)},
					{Events.Parameter.Category.ToString().ToLower(), Events.GetContextParam (Events.Context.MinigameTest, Events.Parameter.Category)},
					{Events.Parameter.Topic.ToString().ToLower(), Events.GetContextParam (Events.Context.MinigameTest, Events.Parameter.Topic)},
					{Events.Parameter.Partner.ToString().ToLower(), Events.GetContextParam (Events.Context.MinigameTest, Events.Parameter.Partner)}
				});
			}

			/// <summary>
			/// eventData entries are appended with Add. A key already present (activity, type,
			/// category, topic or partner) throws ArgumentException and nothing is sent. A null
			/// eventData sends only the context fields.
			/// </summary>
			public static void SendTestExit(Dictionary<string, object> eventData)
			{
				var data = new Dictionary<string, object>
				{
					{Events.Parameter.Activity.ToString().ToLower(), Events.GetContextParam (Events.Context.MinigameTest, Events.Parameter.Activity)},
					{Events.Parameter.Type.ToString().ToLower(), Events.GetContextParam (Events.Context.MinigameTest, Events.Parameter.Type)},
					{Events.Parameter.Category.ToString().ToLower(), Events.GetContextParam (Events.Context.MinigameTest, Events.Parameter.Category)},
					{Events.Parameter.Topic.ToString().ToLower(), Events.GetContextParam (Events.Context.MinigameTest, Events.Parameter.Topic)},
					{Events.Parameter.Partner.ToString().ToLower(), Events.GetContextParam (Events.Context.MinigameTest, Events.Parameter.Partner)}
				};
				
				// append extra event data
				
				if (eventData != null)
				{
					foreach (var extraData in eventData) 
					{
						data.Add(extraData.Key, extraData.Value);
					}
				}

				// CreateEvent merges the globals after the extras, so an extra key also blocks a
				// global with the same name.
				Events.SendEvent(Events.Name.Test_Exit, data);
			}
		}
		
		/// <summary>
		/// Cancellation and management flow events. Each sender reads source, subscription_status
		/// and platform from the ManagementSubscription context.
		/// </summary>
		public class ManagementSubscription
		{
			/// <summary>
			/// from and to come from the caller, and reason is read from the context.
			/// </summary>
			public static void SendManageSubscriptionBack(string from, string to)
			{
				Events.SendEvent (Events.Name.Manage_Subscription_Back, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), Events.GetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Source)},
					{Events.Parameter.Subscription_Status.ToString().ToLower(), Events.GetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Subscription_Status)},
					{Events.Parameter.Platform.ToString().ToLower(), Events.GetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Platform)},
					{Events.Parameter.From.ToString().ToLower(), from},
					{Events.Parameter.To.ToString().ToLower(), to},
					{Events.Parameter.Reason.ToString().ToLower(), Events.GetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Reason)}
				});
			}
			
			/// <summary>
			/// Only the three shared context fields.
			/// </summary>
			public static void SendQuestionaryEnter()
			{
				Events.SendEvent (Events.Name.Cancellation_Questionary_Enter, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), Events.GetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Source)},
					{Events.Parameter.Subscription_Status.ToString().ToLower(), Events.GetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Subscription_Status)},
					{Events.Parameter.Platform.ToString().ToLower(), Events.GetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Platform)}
				});
			}
			
			/// <summary>
			/// result and reason are read from the context, so they must be set before this call.
			/// </summary>
			public static void SendQuestionaryResult()
			{
				Events.SendEvent (Events.Name.Cancellation_Questionary_Result, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), Events.GetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Source)},
					{Events.Parameter.Subscription_Status.ToString().ToLower(), Events.GetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Subscription_Status)},
					{Events.Parameter.Result.ToString().ToLower(), Events.GetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Result)},
					{Events.Parameter.Reason.ToString().ToLower(), Events.GetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Reason)},
					{Events.Parameter.Platform.ToString().ToLower(), Events.GetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Platform)}
				});
			}
			
			/// <summary>
			/// Adds the context reason to the three shared fields.
			/// </summary>
			public static void SendCancellationTeaserEnter()
			{
				Events.SendEvent (Events.Name.Cancellation_Teaser_Enter, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), Events.GetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Source)},
					{Events.Parameter.Subscription_Status.ToString().ToLower(), Events.GetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Subscription_Status)},
					{Events.Parameter.Reason.ToString().ToLower(), Events.GetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Reason)},
					{Events.Parameter.Platform.ToString().ToLower(), Events.GetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Platform)}
				});
			}
			
			/// <summary>
			/// result and reason come from the context.
			/// </summary>
			public static void SendCancellationTeaserResult()
			{
				Events.SendEvent (Events.Name.Cancellation_Teaser_Result, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), Events.GetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Source)},
					{Events.Parameter.Subscription_Status.ToString().ToLower(), Events.GetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Subscription_Status)},
					{Events.Parameter.Result.ToString().ToLower(), Events.GetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Result)},
					{Events.Parameter.Reason.ToString().ToLower(), Events.GetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Reason)},
					{Events.Parameter.Platform.ToString().ToLower(), Events.GetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Platform)}
				});
			}

			/// <summary>
			/// Adds the context reason to the three shared fields.
			/// </summary>
			public static void SendCancellationStepsEnter()
			{
				Events.SendEvent (Events.Name.Cancellation_Steps_Enter, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), Events.GetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Source)},
					{Events.Parameter.Subscription_Status.ToString().ToLower(), Events.GetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Subscription_Status)},
					{Events.Parameter.Reason.ToString().ToLower(), Events.GetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Reason)},
					{Events.Parameter.Platform.ToString().ToLower(), Events.GetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Platform)}
				});
			}
			
			/// <summary>
			/// Adds the context reason to the three shared fields.
			/// </summary>
			public static void SendCancellationSuccessEnter()
			{
				Events.SendEvent (Events.Name.Cancellation_Success_Enter, new Dictionary<string, object> {
					{Events.Parameter.Source.ToString().ToLower(), Events.GetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Source)},
					{Events.Parameter.Subscription_Status.ToString().ToLower(), Events.GetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Subscription_Status)},
					{Events.Parameter.Reason.ToString().ToLower(), Events.GetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Reason)},
					{Events.Parameter.Platform.ToString().ToLower(), Events.GetContextParam (Events.Context.ManagementSubscription, Events.Parameter.Platform)}
				});
			}
		}
	}
}
