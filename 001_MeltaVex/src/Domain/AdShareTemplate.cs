/*
 * Describes where, and under what name, a job's output is stored, with SMB settings, an output
 * template, per-template parameters and user group links. File names and paths are built by
 * replacing placeholders in Filename and Filepath. The {name} tokens from the user, the device and
 * the job inputs are replaced first; after them come %ji, which becomes the job Id, and the % date
 * letters. getTemplate chooses between this template's own output template and the device's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace MeltaVex.Domain
{
	public class AdShareTemplate : Model<AdShareTemplate>
	{
		public AdShareTemplate()
		{
			this.ShareTemplateUserGroup = new List<AdShareTemplateUserGroup>();
			this.AdParameters = new List<AdParameter>();
			this.Template = new AdTemplate();
			this.AdUserGroup = new List<AdUserGroup>();
			// By default files are named "DOC" and placed at the {user_homedir} token, which
			// GetDynamicPath resolves to the user's SMB home directory.
			this.Filename = "DOC";
			this.Filepath = "{user_homedir}";
		}

		public virtual string Content { get; set; }

		public virtual string Description { get; set; }
		[System.ComponentModel.DataAnnotations.Required]
		public virtual string Filepath { get; set; }
		[System.ComponentModel.DataAnnotations.Required]
		public virtual string Name { get; set; }
		[System.ComponentModel.DataAnnotations.Required]
		public virtual short SmbType { get; set; }
		public virtual string SmbLogin { get; set; }
		[System.ComponentModel.DataAnnotations.Required]
		public virtual short TemplateType { get; set; }
		public virtual string SmbPass { get; set; }
		public virtual string Path { get; set; }
		[System.ComponentModel.DataAnnotations.Required]
		public virtual string Filename { get; set; }
		public virtual int? IdTemplate { get; set; }
		public virtual int Type { get; set; }
		public virtual short Active { get; set; }
		public virtual short Override { get; set; }
		public virtual string SourcePath { get; set; }


		public virtual IList<AdUserGroup> AdUserGroup { get; set; }
		public virtual IList<AdShareTemplateUserGroup> ShareTemplateUserGroup { get; set; }

		public virtual AdTemplate Template { get; set; }

		public virtual System.Collections.Generic.ISet<AdPosition> Positions { get; set; }
		public virtual IList<AdParameter> AdParameters { get; set; }

		public enum SmbTypeEnum : short
		{
			DEFAULT = 0,
			USER = 1,
			OWN = 2,
			NONE = 99
		};

		public virtual string GetParameterValue(string name)
		{
			// The name match is exact and case-sensitive; a missing parameter gives an empty
			// string rather than null.
			var p = AdParameters.FirstOrDefault(x => x.Name.Equals(name));
			if (p != null)
				return p.Value;

			return "";
		}

		private string ReplaceTokens(Dictionary<string, string> tokens, string text)
		{
			Regex r = new Regex(@"\{(\w+)\}", RegexOptions.Compiled);
			// Text without '{' skips the regex. Unknown names stay as written, so "{foo}" remains
			// "{foo}". Whether names match without regard to case depends on the comparer of the
			// tokens dictionary passed in.
			if (text.Contains('{'))
			{
				return r.Replace(text, match =>
							tokens.ContainsKey(match.Groups[1].Value)
							? tokens[match.Groups[1].Value] : match.Value);
			}

			return text;
		}

		public virtual string GetDynamicPath(AdUser user, AdDevice device, string text)
		{
			// The ignore-case comparer lets "{USER_LOGIN}" match "user_login"; UserLogin and
			// UserPassword always resolve to "unknown" here.
			Dictionary<string, string> Tokens = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
			{
				{"UserLogin", "unknown"},
				{"UserPassword", "unknown"}
			};

			// Without a user the user tokens are left in the text, so "{user_homedir}" stays
			// literal; device_sn likewise stays without a device.
			if (user != null)
			{
				Tokens.Add("user_login", user.Login);
				Tokens.Add("user_fname", user.Firstname);
				Tokens.Add("user_sname", user.Lastname);
				Tokens.Add("user_group", user.UserGroup.Name);
				Tokens.Add("user_homedir", user.SmbHomedir);
				Tokens.Add("param1", user.Param1);
			}

			if (device != null)
			{
				Tokens.Add("device_sn", device.Serial);
			}

			return ReplaceTokens(Tokens, text);
		}



		public virtual void SaveParameter(string name, string value)
		{
			var param = AdParameters.FirstOrDefault(x => x.Name.Equals(name));
			// An unknown name creates the parameter, links it to this template's Id and adds it to
			// AdParameters, so the template must already have an Id. In both cases the value is
			// then set and saved.
			if (param == null)
			{
				param = new AdParameter
				{
					Name = name,
					Value = value,
					Type = AdParameterType.ShareTemplate
				};

				AdParameter.Create(param);
				param.AdRelationToShareTemplate(Id);
				AdParameters.Add(param);
			}

			param.Value = value;
			param.Save();
		}

		/// <summary>
		/// "%ji" is replaced first so its "%j" is not seen as a single-letter token. Example at
		/// 14:05:09: "%H%M%S" gives "140509", month and day are also two digits; %D and %T follow
		/// the current culture.
		/// </summary>
		private string GetDynamicDate(int id, string text)
		{
			text = text.Replace("%ji", id.ToString());

			Regex r = new Regex(@"%(\w)", RegexOptions.Compiled);
			var match = r.Matches(text);
			if (match.Count == 0) return text;

			Dictionary<string, string> Tokens = new Dictionary<string, string>()
			{
				{ "D", DateTime.Now.ToShortDateString() },
                { "T", DateTime.Now.ToShortTimeString().Replace(":", "") },
                { "Y", DateTime.Now.Year.ToString()  },
                { "m", DateTime.Now.Month.ToString("00") },
                { "d", DateTime.Now.Day.ToString("00") },
                { "H", DateTime.Now.Hour.ToString("00") },
                { "M", DateTime.Now.Minute.ToString("00") },
                { "S", DateTime.Now.Second.ToString("00") }
			};

			// Letters with no entry, such as "%x", are left as written.
			return r.Replace(
				text,
				(m) => Tokens.ContainsKey(m.Groups[1].Value)
					   ? Tokens[m.Groups[1].Value]
					   : m.Value
			);
		}

		public virtual string GetDynamicFileName(AdUser user, AdDevice device)
		{
			string filename = GetDynamicPath(user, device, Filename);
			filename = GetDynamicDate(0, filename);
			return filename;
		}

		public virtual string GetDynamicFileName(AdJob j)
		{
			// An empty Filename falls back to the job's Basename.
			var fileName = string.IsNullOrEmpty(this.Filename) ? j.Basename : this.Filename;
			return GetDynamicText(j, fileName);
		}

		public virtual string GetDynamicText(AdJob j, string text)
		{
			// Order matters: user and device tokens are replaced before job inputs, so when a user
			// is set an input named like a user token is never used. Then %ji takes the job Id, so
			// "scan_%ji" for job 42 gives "scan_42".
			string filename = GetDynamicPath(j.User, j.Device, text);

			if (j.GetInputs().Count() > 0)
			{
				filename = this.ReplaceTokens(j.GetInputs(), filename);
			}

			var id = (j != null) ? j.Id : 0;
			filename = GetDynamicDate(id, filename);
			return filename;
		}

		public virtual string GetDynamicFilePath(AdUser user, AdDevice device)
		{
			string filepath = GetDynamicPath(user, device, Filepath);
			filepath = GetDynamicDate(0, filepath);
			return filepath;
		}

		public virtual string GetDynamicFilePath(AdJob j)
		{
			return GetDynamicText(j, Filepath);
		}

		public virtual AdTemplate getTemplate(AdDevice device)
		{
			AdTemplate tpl = null;
			// Type 0 uses the device's template when a device is given. Any other type, and type 0
			// without a device, returns this template's own Template.
			if (TemplateType == 0 && device != null)
			{
				tpl = device.AdTemplate;
			}
			else
			{
				tpl = Template;
			}
			return tpl;
		}
	}
}
