// Stand-in for the EasyAntiCheat client runtime and server (an anti-cheat service; not the
// service): the client runtime reports its load as done, the server keeps the registered users and
// hands their status updates to the game. Written for this project from the game's calls.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace EasyAntiCheat.Client
{
	public enum LoadExitCode
	{
		Success
	}

	public class LoadCompletedEventArgs : EventArgs
	{
		public LoadCompletedEventArgs(LoadExitCode _status, string _message)
		{
			this.Status = _status;
			this.Message = _message;
		}

		public LoadExitCode Status { get; private set; }

		public string Message { get; private set; }
	}

	public class Runtime
	{
		private bool loaded;

		public byte[] UserToken { get; set; }

		/// <summary>
		/// Loads in the background and reports the load to loadCompleted once it returned.
		/// </summary>
		public static Runtime Initialize(int _gameId, EventHandler<LoadCompletedEventArgs> _loadCompleted, object _unknown)
		{
			Runtime runtime = new Runtime();
			Task.Delay(100).ContinueWith(delegate
			{
				runtime.loaded = true;
				_loadCompleted(runtime, new LoadCompletedEventArgs(LoadExitCode.Success, "Anti-cheat runtime loaded"));
			});
			return runtime;
		}

		public bool IsActive()
		{
			return this.loaded;
		}
	}
}

namespace EasyAntiCheat.Server
{
	public enum ServerType
	{
		Monitor
	}

	public enum UserStatus
	{
		Registered,
		Unregistered
	}

	public class ServerConfiguration
	{
		public ServerConfiguration(TimeSpan _timeout, int _maxUsers)
		{
			this.Timeout = _timeout;
			this.MaxUsers = _maxUsers;
		}

		public TimeSpan Timeout { get; private set; }

		public int MaxUsers { get; private set; }
	}

	public class UserStatusUpdate
	{
		public UserStatusUpdate(UserStatus _status, string _guid, bool _requiresKick)
		{
			this.Status = _status;
			this.GUID = _guid;
			this.RequiresKick = _requiresKick;
		}

		public UserStatus Status { get; private set; }

		public string GUID { get; private set; }

		public bool RequiresKick { get; private set; }

		public bool IsBanned(out DateTime _banExpires)
		{
			_banExpires = DateTime.MinValue;
			return false;
		}
	}

	public delegate void UserStatusHandler(UserStatusUpdate _update);

	public class UserToken
	{
		public static byte[] Generate()
		{
			return RandomNumberGenerator.GetBytes(16);
		}
	}

	public class EasyAntiCheatServer
	{
		public readonly Dictionary<string, byte[]> Users = new Dictionary<string, byte[]>();

		private readonly Queue<UserStatusUpdate> updates = new Queue<UserStatusUpdate>();

		private readonly ServerConfiguration configuration;

		public EasyAntiCheatServer(int _gameId, ServerType _serverType, ServerConfiguration _configuration)
		{
			this.configuration = _configuration;
		}

		public void Update()
		{
		}

		public void HandleUserUpdates(UserStatusHandler _handler)
		{
			while (this.updates.Count > 0)
			{
				_handler(this.updates.Dequeue());
			}
		}

		public void RegisterUser(string _userId, byte[] _userToken)
		{
			bool full = this.Users.Count >= this.configuration.MaxUsers;
			if (!full)
			{
				this.Users[_userId] = _userToken;
			}
			this.updates.Enqueue(new UserStatusUpdate(UserStatus.Registered, _userId, full));
		}

		public void UnregisterUser(string _userId)
		{
			if (this.Users.Remove(_userId))
			{
				this.updates.Enqueue(new UserStatusUpdate(UserStatus.Unregistered, _userId, false));
			}
		}
	}
}
