/*
 * Stores private chat messages per peer and tracks which peers have unread messages; the current
 * peer comes from ChatManager. Incoming notifications, and a local copy of each sent message, go
 * through AddMessage and then mark the peer as having new messages. Two dictionaries are kept: one
 * holds each peer's message list, and the other both records known peers and holds their unread
 * flags. Join and Leave subscribe and unsubscribe the incoming handler, while the parameterless
 * methods act on ChatManager's current peer.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using zenmetor.Telbeto;
using Zenmetor.Gameplay;

public class WhisperChat : IChatChannel
{
    /// <summary>
    /// Lookups use PlayerInfo keys as that type defines equality, so a peer must map to an equal
    /// key each time for its messages to collect under one list.
    /// </summary>
    private Dictionary<PlayerInfo, List<ChatMessage>> _chatMessages = null;
    /// <summary>
    /// A key here means the peer is known to IsNewPeer and GetPeersList; its value is the unread
    /// flag.
    /// </summary>
    private Dictionary<PlayerInfo, bool> _newChatMessage = null;

    public delegate void OnReceivePrivateMessage(zenmetor.Telbeto.PlayerInfo playerInfo);
    /// <summary>
    /// Raised only for a message from a peer not yet present in _newChatMessage.
    /// </summary>
    public OnReceivePrivateMessage _onReceivePrivateMessage = null;

    public WhisperChat(string channelId, IChatChannel.ENUM_CHAT_CHANNEL type)
    {
        _channelId = channelId;
        _type = type;
        _chatMessages = new Dictionary<PlayerInfo, List<ChatMessage>>();
        _newChatMessage = new Dictionary<PlayerInfo, bool>();
    }

    public override void Join()
    {
        TelbetoClient.Instance.SubscribeToMessage(typeof(ReceivePrivateMessageNotification), OnReceivePrivateMsg);
    }

    public override void Leave()
    {
        TelbetoClient.Instance.UnsubscribeFromMessage(typeof(ReceivePrivateMessageNotification), OnReceivePrivateMsg);
    }

    public override void Reset()
    {

    }

    /// <summary>
    /// Removes only the peer's flag entry. Its messages stay, and the peer counts as new again
    /// until its next message arrives.
    /// </summary>
    public void KillPeer(PlayerInfo peerInfo)
    {
        _newChatMessage.Remove(peerInfo);
    }

    public bool IsNewPeer(PlayerInfo peerInfo)
    {
        if (!(_newChatMessage.ContainsKey(peerInfo)))
        {
           return true;
        }

        return false;
    }

    void AddMessage(ReceivePrivateMessageNotification message, PlayerInfo peerInfo)
    {
        if (!_chatMessages.ContainsKey(peerInfo))
        {
            _chatMessages.Add(peerInfo, new List<ChatMessage>());
            // Creating the list also registers the peer with an unread flag.
            _newChatMessage[peerInfo] = true;
        }

        _chatMessages[peerInfo].Add(new ChatMessage(message, string.Empty));
    }

    private void OnReceivePrivateMsg(object received)
    {
        ReceivePrivateMessageNotification notification = (ReceivePrivateMessageNotification)received;

        if (notification.message != null)
        {
            // Messages sent by the local player are ignored here; they are added from the send
            // response instead.
            if (Gluon.Instance.playerInfo.playerId != notification.fromPlayerInfo.playerId)
            {
                if (_onReceivePrivateMessage != null)
                {
                    // IsNewPeer must be checked before AddMessage and SetNewMessageFlag, which
                    // create the entry and would make the check false.
                    if(IsNewPeer(notification.fromPlayerInfo))
                    {
                        _onReceivePrivateMessage(notification.fromPlayerInfo);
                    }
                }

                AddMessage(notification, notification.fromPlayerInfo);
                SetNewMessageFlag(notification.fromPlayerInfo, true);
            }
        }
    }

    /// <summary>
    /// Sends to whichever peer is current at call time; the response files the message under that
    /// same peer.
    /// </summary>
    public override void SendMessage(string message)
    {
        PlayerInfo peerInfo = ChatManager.Instance.CurrentPeerInfo;
        string toPlayerId = peerInfo.playerId;
        Gluon.Instance.SendPrivateMessage(toPlayerId, message, delegate(SendPrivateMessageMessage response) { OnSendPrivateMessageResponse(response, peerInfo); });
    }

    private void OnSendPrivateMessageResponse(SendPrivateMessageMessage sendPrivateMessageMessage, PlayerInfo peerInfo)
    {
        if (sendPrivateMessageMessage.response.status != GluonResponseStatus.SUCCESS)
        {
            return;
        }

        // Builds a local copy of the sent message, with the local player as sender and the local
        // clock as timestamp.
        ReceivePrivateMessageNotification notification = new ReceivePrivateMessageNotification();
        notification.fromPlayerInfo = Gluon.Instance.playerInfo;
        notification.message = sendPrivateMessageMessage.request.message;
        notification.timestamp = System.DateTime.Now;

        if (notification.message != null)
        {
            AddMessage(notification, peerInfo);
            // This marks the peer as having new messages even when the message is the player's
            // own.
            SetNewMessageFlag(peerInfo, true);
        }
    }

    public override void SortMessagesByStamptime()
    {
        PlayerInfo peerInfo = ChatManager.Instance.CurrentPeerInfo;

        if (_chatMessages.ContainsKey(peerInfo))
        {
            // Sorts the messages oldest first, then drops the oldest ones beyond
            // MAX_MESSAGE_COUNT. With a limit of 50 and 53 messages, RemoveRange(0, 3) removes the
            // three oldest.
            _chatMessages[peerInfo].Sort((cm1, cm2) => { return (cm1.timestamp.CompareTo(cm2.timestamp)); });

            if (_chatMessages[peerInfo].Count > MAX_MESSAGE_COUNT)
            {
                _chatMessages[peerInfo].RemoveRange(0, _chatMessages[peerInfo].Count - MAX_MESSAGE_COUNT);
            }
        }


    }

    public override ChatMessage GetLatestMessage()
    {
        PlayerInfo peerInfo = ChatManager.Instance.CurrentPeerInfo;

        if (!_chatMessages.ContainsKey(peerInfo))
        {
            return null;
        }

        int count = _chatMessages[peerInfo].Count;
        if (count > 0)
        {
            // The last entry is the newest only after SortMessagesByStamptime has run.
            return _chatMessages[peerInfo][count - 1];
        }

        return null;
    }

    public override List<ChatMessage> GetMessages()
    {
        PlayerInfo peerInfo = ChatManager.Instance.CurrentPeerInfo;
        if (_chatMessages.ContainsKey(peerInfo))
        {
            // Returns the stored list itself, so a caller's changes alter the stored messages;
            // returns null when the current peer has no messages.
            return _chatMessages[peerInfo];
        }

        return null;
    }

    public void SetNewMessageFlag(PlayerInfo peerInfo, bool hasNew)
    {
        _newChatMessage[peerInfo] = hasNew;
    }

    public override void SetNewMessageFlag(bool hasNew)
    {
        SetNewMessageFlag(ChatManager.Instance.CurrentPeerInfo, hasNew);
    }

    public bool HasNewMessage(PlayerInfo peerInfo)
    {
        if(_newChatMessage.ContainsKey(peerInfo))
        {
            return _newChatMessage[peerInfo];
        }
        
        return false;
    }

    public override bool HasNewMessage()
    {
        // True when any known peer has its unread flag set.
        foreach (var pair in _newChatMessage)
        {
            if (pair.Value)
            {
                return true;
            }
        }
        return false;
    }

    public List<PlayerInfo> GetPeersList()
    {
        List<PlayerInfo> peers = new List<PlayerInfo>();

        foreach (var pair in _newChatMessage)
        {
            peers.Add(pair.Key);
        }

        return peers;
    }

    public override void Update()
    {
        
    }
}
