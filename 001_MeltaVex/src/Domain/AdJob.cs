/*
 * Tracks a processing job: its state, source and converted files, results, user, device, share
 * template and a JSON map of named inputs. GetNext claims the next job of a type and state by
 * moving it to a new state under a shared lock. DeleteAllFiles removes the files the job produced
 * and marks the job deleted. Building the file name is left to the share template.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MeltaVex.Utils;
using Newtonsoft.Json;

namespace MeltaVex.Domain
{
	public class AdJob : Model<AdJob>
	{
		/// <summary>
		/// Static, so every GetNext call in the process shares one lock.
		/// </summary>
		public static object threadLock = new object();

		public AdJob()
		{
			Date = DateTime.Now;
			JobResults = new List<AdJobResult>();
		}

		public virtual string Formats { get; set; }

		[System.ComponentModel.DataAnnotations.Required]
		public virtual int State { get; set; }
		public virtual string File { get; set; }
		public virtual int? IdUser { get; set; }

		[System.ComponentModel.DataAnnotations.Required]
		public virtual DateTime Date { get; set; }

		public virtual int? IdDevice { get; set; }
		public virtual string ConvertFiles { get; set; }
		public virtual string Basename { get; set; }
		public virtual string Information { get; set; }

		[System.ComponentModel.DataAnnotations.Required]
		public virtual int Type { get; set; }
		public virtual AdDevice Device { get; set; }
		public virtual AdUser User { get; set; }
		public virtual IList<AdJobResult> JobResults { get; set; }
		public virtual AdShareTemplate ShareTemplate { get; set; }
		public virtual short Deleted { get; set; }
		public virtual string Hash { get; set; }
		public virtual string Input { get; set; }
		private Dictionary<string, string> InputList { get; set; }

		public virtual void DeleteAllFiles()
		{
			try
			{
				if (System.IO.File.Exists(this.File))
					System.IO.File.Delete(this.File);

				if (!string.IsNullOrEmpty(this.ConvertFiles))
				{
					// ConvertFiles holds several paths joined with '|'.
					foreach (string f in this.ConvertFiles.Split('|'))
					{
						if (System.IO.File.Exists(f))
							System.IO.File.Delete(f);
					}
				}

				foreach (AdJobResult jr in this.JobResults)
				{
					if (System.IO.File.Exists(jr.DocPath))
						System.IO.File.Delete(jr.DocPath);
				}

				// The job is only marked deleted and saved after every delete succeeds; any
				// exception skips the remaining steps and is logged.
				DeleteTempFolder();
				this.Deleted = 1;
				this.Save();
			}
			catch (Exception e)
			{
				log.Error(e);
			}
		}

		public virtual Dictionary<string, string> GetInputs()
		{
			// Input is parsed once and cached, so later changes to Input made outside addInput do
			// not reach InputList. Unparsable JSON is logged and treated as no inputs.
			if (InputList == null)
			{
				if (!string.IsNullOrEmpty(Input))
				{
					try
					{
						InputList = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(Input);
					}
					catch (Exception e)
					{
						log.Error(e);
						InputList = new Dictionary<string, string>();
					}
				}
				else
				{
					InputList = new Dictionary<string, string>();
				}
			}

			return InputList;
		}

		public virtual void addInput(string name, string value)
		{
			var iList = GetInputs();
			iList[name] = value;
			// Reserializes the whole map so Input and the cache stay in step; an existing name is
			// overwritten.
			Input = Newtonsoft.Json.JsonConvert.SerializeObject(iList);
		}

		public virtual string GetTempFolder()
		{
			// Each job gets its own folder, named by Id, under the "jobs" folder of the shared
			// temp directory, and it is created on demand.
			var tmpFolder = Path.Combine(IO.GetTempDirectory(), "jobs", Id.ToString());
			if (!Directory.Exists(tmpFolder))
				Directory.CreateDirectory(tmpFolder);

			return tmpFolder;
		}

		public virtual void DeleteTempFolder()
		{
			// GetTempFolder creates the folder if it is missing, so the check passes and the
			// folder is removed with all its contents.
			if (Directory.Exists(GetTempFolder()))
				Directory.Delete(GetTempFolder(), true);
		}

		public static AdJob GetNext(int type, int state, int nextState)
		{
			lock (threadLock)
			{
				try
				{
					AdJob job = TryFindFirst(x => x.Type == type
					&& x.State == state
					);

					if (job == null)
						return null;

					// Saving the new state inside the lock keeps another thread from picking the
					// same job; no match or any error returns null.
					job.State = nextState;
					job.Save();
					return job;
				}
				catch (Exception e)
				{
					log.Warn(e);
					return null;
				}
			}
		}

		public static int CountJobs(int type, AdJobState state)
		{
			var jobs = TryFindMany(x => x.Type == type && x.State == (int)state).ToList();
			// The jobs are loaded only to be counted and are disposed before the count is
			// returned.
			Dispose(jobs);

			return jobs.Count;
		}

		public virtual string GetDynamicFileName()
		{
			return ShareTemplate.GetDynamicFileName(this);
		}
	}
}
