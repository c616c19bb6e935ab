/*
 * Watches a directory tree for files matching a filter and delivers batched changes to registered
 * handlers. Change and delete events are collected in a dictionary keyed by file name and change
 * type, so a repeated change is kept once. The first event of a batch starts a one-shot one-second
 * timer; when it fires, every handler receives every collected event and the batch is cleared.
 * Rename and error events go straight to the handlers without batching. Registering turns the
 * watcher on, and removing the last handler turns it off and discards pending events.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Ixtarex.VSS
{
	internal class VssFileSystemListener
	{
		private const double k_timerDuration = 1000;
		/// <summary>
		/// Static, so all listener instances share this single lock.
		/// </summary>
		private static readonly object m_locker = new object();
		private FileSystemWatcher m_fileSystemWatcher;
		public List<IVssFileSystemChangeHandler> m_fileSystemChangeHandlersList;
		private System.Timers.Timer m_timer;
		private Dictionary<Tuple<string, WatcherChangeTypes>, FileSystemEventArgs> m_eventsDictionary;

		public VssFileSystemListener(string path, string filter)
		{
			m_eventsDictionary = new Dictionary<Tuple<string, WatcherChangeTypes>, FileSystemEventArgs>();

			m_fileSystemWatcher = new FileSystemWatcher();
			m_fileSystemChangeHandlersList = new List<IVssFileSystemChangeHandler>();

			m_fileSystemWatcher.Path = path;
			// 16384 * 16 = 262144 bytes for the watcher's internal event buffer.
			m_fileSystemWatcher.InternalBufferSize = 16384 * 16;
			m_fileSystemWatcher.IncludeSubdirectories = true;
			m_fileSystemWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite; // the only filters that really matter here
			m_fileSystemWatcher.Filter = filter;

			m_fileSystemWatcher.Changed += new FileSystemEventHandler(OnChanged);
			m_fileSystemWatcher.Deleted += new FileSystemEventHandler(OnChanged);
			m_fileSystemWatcher.Renamed += new RenamedEventHandler(OnRenamed);
			m_fileSystemWatcher.Error += new ErrorEventHandler(OnError);

			m_timer = new System.Timers.Timer(k_timerDuration);
			m_timer.Elapsed += OnTimerElapsed;
			m_timer.AutoReset = false; // only trigger once
		}

		public void RegisterFileSystemChangeHandler(IVssFileSystemChangeHandler fileSystemChangeHandler)
		{
			lock(m_locker)
			{
				m_fileSystemChangeHandlersList.Add(fileSystemChangeHandler);
				m_fileSystemWatcher.EnableRaisingEvents = true;
			}
		}

		public void UnregisterFileSystemChangeHandler(IVssFileSystemChangeHandler fileSystemChangeHandler)
		{
			lock (m_locker)
			{
				m_fileSystemChangeHandlersList.Remove(fileSystemChangeHandler);

				if(m_fileSystemChangeHandlersList.Count == 0)
				{	
					// With no handlers left, stop watching, stop the timer and drop any pending
					// batch.
					Reset();
				}
			}
		}

		private void Reset()
		{
			m_fileSystemWatcher.EnableRaisingEvents = false;
			m_timer.Stop();
			m_eventsDictionary.Clear();
		}

		private void OnChanged(object source, FileSystemEventArgs e)
		{
			lock (m_locker)
			{
				// An empty dictionary means no batch is pending, so this event opens one and
				// starts the timer. Later events in the same window do not restart it.
				if (m_eventsDictionary.Count == 0)
				{
					m_timer.Start();
				}

				Tuple<string, WatcherChangeTypes> key = Tuple.Create<string, WatcherChangeTypes>(e.Name, e.ChangeType);

				// The first event for a given name and change type is kept; later ones in the same
				// window are dropped.
				if (!m_eventsDictionary.ContainsKey(key))
				{
					m_eventsDictionary.Add(key, e);
				}
			}
		}

		private void OnRenamed(object source, RenamedEventArgs e)
		{
			lock (m_locker)
			{
				foreach (var fileSystemChangeHandler in m_fileSystemChangeHandlersList)
				{					
					fileSystemChangeHandler.OnRenamed(e);
				}
			}
		}

		private void OnError(object source, ErrorEventArgs e)
		{
			lock (m_locker)
			{
				foreach (var fileSystemChangeHandler in m_fileSystemChangeHandlersList)
				{					
					fileSystemChangeHandler.OnError(e);
				}
			}
		}

		private void OnTimerElapsed(object sender, EventArgs e)
		{
			lock (m_locker)
			{
				foreach (var fileSystemChangeHandler in m_fileSystemChangeHandlersList)
				{
					// Each handler gets the whole batch in dictionary enumeration order, which is
					// not guaranteed to match arrival order.
					foreach (var incomingEvent in m_eventsDictionary)
					{
						fileSystemChangeHandler.OnChanged(incomingEvent.Value);
					}
				}

				// Emptying the batch lets the next change start the timer again.
				m_eventsDictionary.Clear();
			}
		}
	}
}
