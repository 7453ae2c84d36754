// Stand-in for Unity 4's enums, attributes and the Social API (GameCenter sign-in): a plain local
// user that signs in at once and has no friends.
using System;

namespace UnityEngine
{
	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space, UpArrow, DownArrow, RightArrow, LeftArrow,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, Menu, Mouse0
	}
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer, StopAll }
	public enum QueueMode { CompleteOthers, PlayNow }
	public enum Space { World, Self }
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
	[Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }
	[Flags] public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotation = 112, FreezeAll = 126 }

	[AttributeUsage (AttributeTargets.Method)] public sealed class RPC : Attribute { }
	[AttributeUsage (AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute { public RequireComponent (Type t) { } }
	public sealed class AddComponentMenu : Attribute { public AddComponentMenu (string m) { } }
	public sealed class ExecuteInEditMode : Attribute { }
	public sealed class HideInInspector : Attribute { }
	public sealed class SerializeField : Attribute { }
	public sealed class ContextMenu : Attribute { public ContextMenu (string m) { } }
}

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile { string userName { get; } string id { get; } bool isFriend { get; } Texture2D image { get; } }
	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }
		IUserProfile[] friends { get; }
		void Authenticate (Action<bool> callback);
		void LoadFriends (Action<bool> callback);
	}

	/// <summary>The signed-in player of the stand-in: signs in at once, has no friends.</summary>
	public class LocalUser : ILocalUser
	{
		public string userName { get; set; }
		public string id { get; set; }
		public bool isFriend { get { return false; } }
		public Texture2D image { get { return new Texture2D (1, 1); } }
		public bool authenticated { get; private set; }
		public IUserProfile[] friends { get; set; }
		public LocalUser () { userName = "Player"; id = "G:standin"; friends = new IUserProfile[0]; }
		/// <summary>
		/// Unity signs in through the platform and calls back later with the outcome. Here sign-in
		/// always succeeds, and the callback runs before Authenticate returns.
		/// </summary>
		public void Authenticate (Action<bool> callback) { authenticated = true; callback (true); }
		public void LoadFriends (Action<bool> callback) { callback (true); }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		public static SocialPlatforms.ILocalUser localUser = new SocialPlatforms.LocalUser ();
		/// <summary>
		/// Scores and achievement progress go nowhere in this stub, unlike Unity, which reports
		/// them to the platform. The callback is told true at once.
		/// </summary>
		public static void ReportScore (long puntos, string tabla, Action<bool> callback) { callback (true); }
		public static void ReportProgress (string logro, double progreso, Action<bool> callback) { callback (true); }
		public static void ShowAchievementsUI () { }
		public static void ShowLeaderboardUI () { }
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	public class GameCenterPlatform
	{
		public static void ShowDefaultAchievementCompletionBanner (bool valor) { }
	}
}
