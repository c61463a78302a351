// Stand-in for the Google Play Games plugin's real-time multiplayer: one room on this machine. The
// local player's participant id is "p_self"; the rival's side (joining, speaking, leaving) is played
// by the host through the members marked stand-in only. Messages sent are recorded as [games] lines.
using System.Collections.Generic;
using System.Text;
using GooglePlayGames.OurUtils;

namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class Participant
	{
		public string ParticipantId;

		public Participant(string participantId)
		{
			ParticipantId = participantId;
		}
	}

	/// <summary>Named by the vendored InvitationReceivedDelegate; no invitation comes here.</summary>
	public class Invitation
	{
	}

	/// <summary>What the room tells the game.</summary>
	public interface RealTimeMultiplayerListener
	{
		void OnRoomConnected(bool success);

		void OnParticipantLeft(Participant participant);

		void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data);
	}

	public class RealTimeMultiplayerClient
	{
		Participant self = new Participant("p_self");
		RealTimeMultiplayerListener listener = null;
		List<Participant> connected = new List<Participant>();

		/// <summary>Opens a room that waits for a rival.</summary>
		public void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener)
		{
			this.listener = listener;
			connected.Clear();
			Logger.d("quick game requested, waiting for a rival");
		}

		public void SendMessageToAll(bool reliable, byte[] data)
		{
			if (connected.Count == 2)
				Logger.d("sent " + Encoding.UTF8.GetString(data));
		}

		public void LeaveRoom()
		{
			listener = null;
			connected.Clear();
			Logger.d("left the room");
		}

		public Participant GetSelf()
		{
			return self;
		}

		public List<Participant> GetConnectedParticipants()
		{
			return connected;
		}

		/// <summary>Stand-in only: a rival with this id joins the waiting room, which connects.</summary>
		public bool RivalJoin(string participantId)
		{
			if (listener == null || connected.Count > 0)
				return false;
			connected.Add(self);
			connected.Add(new Participant(participantId));
			listener.OnRoomConnected(true);
			return true;
		}

		/// <summary>Stand-in only: the back key on the waiting-room screen. While nobody has joined, the
		/// quick game is cancelled and the room does not connect; otherwise the screen is not there.</summary>
		public bool BackKey()
		{
			if (listener == null || connected.Count > 0)
				return false;
			RealTimeMultiplayerListener cancelled = listener;
			listener = null;
			Logger.d("quick game cancelled in the waiting room");
			cancelled.OnRoomConnected(false);
			return true;
		}

		/// <summary>Stand-in only: the rival sends text to this side.</summary>
		public bool RivalSay(string text)
		{
			if (connected.Count < 2)
				return false;
			listener.OnRealTimeMessageReceived(true, connected[1].ParticipantId, Encoding.UTF8.GetBytes(text));
			return true;
		}

		/// <summary>Stand-in only: the rival leaves the room.</summary>
		public bool RivalLeave()
		{
			if (connected.Count < 2)
				return false;
			Participant rival = connected[1];
			connected.Remove(rival);
			listener.OnParticipantLeft(rival);
			return true;
		}
	}
}
