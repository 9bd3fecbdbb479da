/*
 * Holds mail data for the client. MailBody wraps a Hashtable that is built empty or from a JSON
 * string and can be encoded back to JSON. Mailbox keeps the inbox list and its total and unread
 * counts in step with the server. RequestGetInboxStatus loads the counts and then every page of
 * mail, NewMailQueue delivers new mail through OnNewMessage, and the delete and read calls adjust
 * the counts locally. Each list change sets Changed, and the list is resorted after every insert.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

	public class MailBody
	{
		private System.Collections.Hashtable _table;
		
		public MailBody()
		{
			_table = new Hashtable();	
		}
		
		/// <summary>
		/// The JSON text must decode to an object, because the result is cast to Hashtable.
		/// </summary>
		public MailBody(string info)
		{
			_table = ((Hashtable) Zenmetor.Utils.EW3Json.jsonDecode(info));
		}

		public void addParam(string key,object value)
		{
			// Hashtable.Add throws on a key that is already present, so each parameter can be
			// added only once.
			_table.Add(key,value);
		}
		
		public string encode()
		{
			return Zenmetor.Utils.EW3Json.jsonEncode(_table);
		}
		
		public object getValue(string key,Hashtable table)
		{
			// Returns null for a missing key, so a caller cannot tell a missing key from one
			// stored with a null value.
			if(table.Contains(key)) 
				return table[key];
			return null;	
		}
		
		public object getValue(string key)
        {
            return getValue(key,_table);
        }
	}

	public class Mailbox
    {
        public List<MultiUseMailMessage> mailList;
        public const int MAX_SIZE = 20;
       	private zenmetor.Telbeto.NewMailQueue newMailQueue;
        private long totalMailCount;
        private long unreadMailCount;
		private bool _changed;
		
        public Mailbox()
        {
            totalMailCount = 0;
            Changed = false;
            mailList = new List<MultiUseMailMessage> ();
            newMailQueue = new zenmetor.Telbeto.NewMailQueue();
            newMailQueue.onNewMessage += new zenmetor.Telbeto.NewMailQueue.OnNewMessage(OnNewMessage);
        }

        public long NewMailCount { get { return unreadMailCount; } }
        
		public bool Changed { 
			get { return _changed;} 
			set { _changed = value; }
		}
        
         public MultiUseMailMessage ViewMail{get;set;}
       
		/// <summary>
		/// True at 20 or more mails, counting the server total rather than the list length.
		/// </summary>
		public bool Full{get{return totalMailCount >= MAX_SIZE?true:false;}}

		public void RequestGetInboxStatus()
        {
            zenmetor.Telbeto.Gluon.Instance.GetInboxStatus(OnGetInboxStatusResponse, 15f);
        }
        
        void OnGetInboxStatusResponse(zenmetor.Telbeto.GetInboxStatusMessage getInboxStatusMessage)
        {
			if (getInboxStatusMessage.succeeded)
			{
				totalMailCount = getInboxStatusMessage.response.totalMailCount;
				unreadMailCount = getInboxStatusMessage.response.unreadMailCount;
				RequestGetAllMails();
			}		
        }
		
		public void CleanAllMails()
		{
			mailList.Clear();
			Changed = false;
		}
		
		public void RequestGetAllMails()
		{
			CleanAllMails();
			// Asks for one page more than the number of full pages. For example, 45 mails give
			// 45/20+1 = 3 pages (0 to 2), and 40 mails also give 3, with the last one empty.
			int pageNumber = ( (int)totalMailCount / MAX_SIZE ) + 1;
			
			// Every page request goes out at once; pages may answer in any order, and the resort
			// on each insert puts them in order.
			for( int index = 0; index < pageNumber; index++ )
			{
				zenmetor.Telbeto.Gluon.Instance.GetMail(index,MAX_SIZE,false, 
	                null,
	                OnGetNextPage,30f);
			}
		}
        private void OnGetNextPage( zenmetor.Telbeto.GetMailMessage getMailMessage )
        {
        	// The static _isInit flag is true only while this page's messages are built and is
        	// reset afterwards.
        	MultiUseMailMessage._isInit = true;
            if (getMailMessage.succeeded && getMailMessage.response != null && getMailMessage.response.messages != null)
            {
                for (int index = getMailMessage.response.messages.Count - 1; index >= 0 ; index--)
                {
					MultiUseMailMessage body = new MultiUseMailMessage(getMailMessage.response.messages[index]);
                    if(body._shouldShow)
					{
						InsertMailMessageChronologically(mailList,body);
					}
					else
					{
						// Hidden mails are removed from the total, and from the unread count
						// when unread.
						totalMailCount--;
						if (!body.isRead)
							unreadMailCount--;
					}
                }
                Changed = true;
            }
            MultiUseMailMessage._isInit = false;
        }

        /// <summary>
        /// Drains every queued message, and only shown messages raise both counts. The sound and
        /// Changed are set once per event, even when no message was shown.
        /// </summary>
        private void OnNewMessage(zenmetor.Telbeto.NewMailQueue d_newMailQueue)
        {
            zenmetor.Telbeto.MailMessage msg = null;
            MultiUseMailMessage mailMsg;
            while((msg = d_newMailQueue.PopMessage()) != null)
            {
                mailMsg = new MultiUseMailMessage(msg);
                if(mailMsg._shouldShow)
                {
                    // add check to filter non-app types of messages we shouldn't even know about
                    totalMailCount++;
                    unreadMailCount++;
                    InsertMailMessageChronologically(mailList, mailMsg);
                }
            }
            SoundManager.Instance.PlaySoundEffect("item_high_drop");
			_changed = true;
        }
        
        private void OnSentMail(zenmetor.Telbeto.SendMailMessage sendMailMessage)
        {
            if (sendMailMessage.succeeded)
            {
            }
            else if (sendMailMessage.response != null)
            {
            }
        }
        
		/// <summary>
		/// Despite its name, this appends the mail and resorts the whole list by MailDataCompare,
		/// which puts unread mail first and then newer mail before older.
		/// </summary>
		void InsertMailMessageChronologically(List<MultiUseMailMessage> list, MultiUseMailMessage m)
        {
			list.Add(m);
			SortMailList();
        }
 
		void RecursiveInsert(List<MultiUseMailMessage> list, MultiUseMailMessage m, int start, int end)
        {
			MultiUseMailMessage s       = list[start];
			MultiUseMailMessage e   = list[end  ];
			
			if ((m.id == s.id && m.messageType == s.messageType) || (m.id == s.id && m.messageType == e.messageType))
			{
				return;
			}
	        if (m.createDate <= s.createDate)
	        {
				list.Insert(end+1, m);
		        return;
	        }
	        else if (m.createDate >= e.createDate)
			{
				list.Insert(start, m);
				return;
			}
			
	        int mid = ((end-start)/2)+start;
			MultiUseMailMessage mid_message = list[mid];
			if (m.createDate < mid_message.createDate)
			{
				RecursiveInsert(list, m, start, mid);
			}
			else
			{
				RecursiveInsert(list, m, mid, end);
			}
        }
		
		public void SortMailList()
		{
			_changed = true;
			mailList.Sort(MailDataCompare);
		}
		/// <summary>
		/// Builds a key for each mail: an unread mail adds Int64.MaxValue/2 to its date ticks, so
		/// any unread mail outranks any read one, and larger keys sort first. Example: an unread
		/// mail from last year sorts before a read one from today, and between two read mails the
		/// newer comes first. The sum stays below Int64.MaxValue because DateTime ticks are smaller
		/// than the offset.
		/// </summary>
		int MailDataCompare(MultiUseMailMessage item1, MultiUseMailMessage item2)
		{
			long time1 = 0;
			long time2 = 0;
			long maxDate = Int64.MaxValue/2;
			
			time1 = (item1.isRead?0:1) * maxDate + item1.createDate.Ticks;;
			time2 = (item2.isRead?0:1) * maxDate + item2.createDate.Ticks;;
			if(time1 > time2)
			{
				return -1;
			}
			else if(time1 == time2)
			{
				return 0;
			}
			return 1;
		}
       
        public void SendMailMessage(string from, string to, string subject, string body)
        {
        	zenmetor.Telbeto.Gluon.Instance.SendMail(from, to, subject, body, new List<string>(), OnSentMail, 15f);
        }
        public void RequestDeleteMail(string mailId)
        {
            zenmetor.Telbeto.Gluon.Instance.DeleteMail(mailId, OnDeleteMailResponse, 15f);
        }
        
        private void OnDeleteMailResponse(zenmetor.Telbeto.DeleteMailMessage deleteMailMessage)
        {
            // The local list changes only when the server reports OK, using the id from the
            // response.
            if (deleteMailMessage.succeeded && deleteMailMessage.response.status == zenmetor.Telbeto.DeleteMailStatus.OK)
            {
                DeleteMessageWithId(deleteMailMessage.response.id);
            }
        }
        

		public void DeleteMessageWithId(string id)
		{
			_changed = true;
			// Only the first match from the end is removed, and the counts drop only when a mail
			// was found; unreadMailCount only for an unread mail.
			for (int i = mailList.Count - 1; i >= 0; i--)
			{
				if (mailList[i].id == id)
				{
					if (!mailList[i].isRead)
						unreadMailCount--;
					mailList.RemoveAt(i);
					totalMailCount--;
					return;
				}
			}
		}
		
		public void MarkMailAsRead(MultiUseMailMessage mm)
		{
			// The unread count is lowered only for a mail not yet read and never goes below 0; the
			// server is then told, with no callback.
			if (!mm.isRead && unreadMailCount > 0)
			{
				unreadMailCount--;
			}
			mm.isRead = true;
			zenmetor.Telbeto.Gluon.Instance.MarkMailAsRead(mm.id, null, 15f);
		}
		
		public void SetNoDeletionWarning(bool noWarning)
		{
			if (noWarning)
			{
				PlayerPrefs.SetInt("MAIL_DELETE_WARNING", 1);				
			}
			else
			{
				PlayerPrefs.SetInt("MAIL_DELETE_WARNING", 0);
			}
		}
			
		public bool IsNoDeletionWarning()
		{
			// With no stored key, the default of 0 makes this return false.
			int noWarning = PlayerPrefs.GetInt("MAIL_DELETE_WARNING", 0);
			return (noWarning == 1) ? true : false;
		}
		
		
    }
