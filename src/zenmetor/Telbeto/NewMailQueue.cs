/*
 * Collects mail that arrives as notifications. The constructor subscribes to mail notifications;
 * each one is appended and onNewMessage fires with this queue. Readers take messages oldest first,
 * one at a time or all at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace zenmetor.Telbeto
{
	public class NewMailQueue
	{
		private List<MailMessage>MailQueue;
		
		public NewMailQueue()
		{
			MailQueue = new List<MailMessage>();
			
			TelbetoClient.Instance.SubscribeToMessage(typeof(MailMessageNotification), OnMailNotification);    
		}
		
		private void OnMailNotification(System.Object o)
		{
			MailMessageNotification nt = (MailMessageNotification)o;
			MailQueue.Add(nt.message);
			if(onNewMessage != null)
				onNewMessage(this);
		}
		
		public int Count { get{ return MailQueue.Count;} }
		
		public MailMessage PopMessage()
		{
			if(Count > 0)
			{
				MailMessage retval = MailQueue[0];
				MailQueue.RemoveAt(0);
				return retval;
			}
			// Returns null when the queue is empty.
			return null;
		}
		
		public List<MailMessage> PopAllMessages()
		{	
			// Hands the current list to the caller and starts a fresh one, so later notifications
			// don't land in the returned list.
			List<MailMessage>retVal = MailQueue;
			MailQueue = new List<MailMessage>();					
			return retVal;
		}

        public MailMessage this[int index]
        {
            get { return MailQueue[index]; }
        }

		public delegate void OnNewMessage(NewMailQueue nmq);
		public OnNewMessage onNewMessage;
		
	}
}
