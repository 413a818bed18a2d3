/*
 * One output of a job, holding its document and data paths, inline data and document definition,
 * with CreateDate set at construction; AdJob.DeleteAllFiles removes the file at each result's
 * DocPath.
 */
namespace MeltaVex.Domain
{
	public class AdJobResult : Model<AdJobResult>
	{
		public AdJobResult()
		{
			CreateDate = System.DateTime.Now;
		}

		[System.ComponentModel.DataAnnotations.Required]
		public virtual int IdJob { get; set; }
		[System.ComponentModel.DataAnnotations.Required]
		public virtual System.DateTime CreateDate { get; set; }
		[System.ComponentModel.DataAnnotations.Required]
		public virtual int State { get; set; }
		public virtual string DocPath { get; set; }
		public virtual string DataPath { get; set; }
		public virtual string Data { get; set; }
		public virtual string DocumentDefinition { get; set; }

		public virtual AdJob AdJob { get; set; }
	}
}
