/*
 * Domain record for one spooled print job, holding the job's settings, the stored location of its
 * spool file, its preview images and a status history. PutFile and PutImage bring files into the
 * spooler directory, encrypting them with one shared FwEncrypt when the encrypt_file setting is
 * "1". GetFile, GetImage and GetImageContent hand them back as plain copies or bytes. SaveStatus
 * appends an RpStatus and saves the record, and Remove goes through it before deleting files from
 * disk. Static lookups find a file by the end of its stored path through NHibernate criteria.
 */
using MeltaVex.Helper;
using MeltaVex.Utils;
using log4net;
using NHibernate;
using NHibernate.Criterion;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MeltaVex.Domain
{
    public class FwFile : Model<FwFile>
    {
        public FwFile()
        {
            this.Statuses = new List<RpStatus>();
            // Copies -1 and the Unknown duplex and color values mark settings not yet known. With
            // the default Page of 0, the Page times Copies product used in RpBilling.Add stays 0.
            this.Copies = -1;
            this.Duplex = JobDuplex.Unknown.ToString();
            this.Color = JobColor.Unknown.ToString();
            this.MediaSize = PaperMedia.MediaSizeType.DefaultPapersize.ToString();
            this.Name = "unknown";
            this.Type = (short)FileType.NEW;
            this.Date = DateTime.Now;
            this.Active = 1;
            this.Page = 0;
            this.ReportDiff = 0;
        }
        public static string GetExtension() { return ".pjl"; }
        /// <summary>
        /// Reads prefer the spooler directory. The stored value's file name is joined to
        /// SpoolerHelper.SpoolerDirectory, and that path is returned when the file exists there or
        /// when the stored value is relative; otherwise the stored absolute path is returned.
        /// Example: stored C:\old\7_a.pjl with no copy in the spooler gives C:\old\7_a.pjl, while
        /// stored 7_a.pjl always gives the spooler path.
        /// </summary>
        public virtual string Path
        {
            set
            {
                this._path = value;
            }
            get
            {
                string path = System.IO.Path.Combine(SpoolerHelper.SpoolerDirectory, System.IO.Path.GetFileName(this._path));
                if (File.Exists(path) || !System.IO.Path.IsPathRooted(this._path))
                    return path;
                else
                    return this._path;
            }
        }
        public virtual string Filename
        {
            get { return System.IO.Path.GetFileName(this._path); }
        }
        public virtual string Realpath
        {
            get { return this._path; }
        }

        /// <summary>
        /// Raw stored value behind Path, Filename and Realpath. addSearchCriteria queries it by
        /// this property name, so renaming it means changing the criteria too.
        /// </summary>
        public virtual string _path { get; set; }
        public virtual string Name { get; set; }
        public virtual int UserId { get; set; }
        public virtual DateTime Date { get; set; }
        public virtual int Type { get; set; }
        public virtual string PathImage { get; set; }
        public virtual AdUser User { get; set; }
        public virtual int Copies { get; set; }
        public virtual int Active { get; set; }
        public virtual string Language { get; set; }
        public virtual short? LastStatus { get; set; }
        public virtual string Color { get; set; }
        public virtual string Duplex { get; set; }
        public virtual string MediaSize { get; set; }
        public virtual int Page { get; set; }
        public virtual int ReportDiff { get; set; }
        public virtual IList<RpStatus> Statuses { get; set; }
        public virtual FwEncrypt Encrypt { get; set; }
        public virtual AdProject Project { get; set; }

        /// <summary>
        /// Path must already point at the destination before this is called, because both the
        /// encryption and the move write to this.Path. Returns true only when the file was
        /// encrypted; a null result from EncryptFile.Encrypt throws and leaves Encrypt unset.
        /// </summary>
        public virtual bool PutFile(string sourcePath)
        {
            bool cryption = false;

            if (AdConfig.Get("encrypt_file") == "1")
            {
                log.Info("Encrypt file to " + this.Path);
                FwEncrypt hash = EncryptFile.Encrypt(sourcePath, this.Path, null);
                if (hash == null)
                    throw new Exception("Enrypt failed!");
                log.Info("Save encrypt");
                // The FwEncrypt record is stored and kept on this file because GetFile, GetImage
                // and GetImageContent need it to decrypt, and PutImage needs its hash to encrypt
                // images.
                Model<FwEncrypt>.Create(hash);
                this.Encrypt = hash;
                cryption = true;
            }
            else
            {
                log.Info("Move file to " + this.Path);
                File.Move(sourcePath, this.Path);
            }

            // After encryption the source still exists, so it is deleted here; after a move it is
            // already gone.
            if (File.Exists(sourcePath))
                File.Delete(sourcePath);

            return cryption;
        }

        /// <summary>
        /// Accepts only names with exactly one underscore whose second part ends in .pjl.
        /// 12_job.pjl passes; 1_2_job.pjl splits into three parts and fails, as do null and empty
        /// names.
        /// </summary>
        public static bool IsValidFileName(string FileName)
        {
            if (string.IsNullOrEmpty(FileName)) return false;
            string[] ok = FileName.Split('_');
            return ok.Length == 2 && ok[1].EndsWith(FwFile.GetExtension());
        }

        /// <summary>
        /// Hands the caller a separate working copy under a fresh GUID name in the temp directory,
        /// decrypted when Encrypt is set, so the spooled file itself is not given out. The caller
        /// owns the temp file. Returns an empty string when no copy was produced.
        /// </summary>
        public virtual string GetFile()
        {
            string filePath = System.IO.Path.Combine(SpoolerHelper.TempDirectory, Guid.NewGuid().ToString() + ".tmp");
            if (File.Exists(filePath))
                File.Delete(filePath);

            if (this.Encrypt == null)
            {
                log.Info("Create copy and save to " + filePath);
                File.Copy(this.Path, filePath);
            }
            else
            {
                log.Info("Decrypt file to " + filePath);
                EncryptFile.Decrypt(this.Path, filePath, this.Encrypt);
                log.Debug("Decrypt file end!");
            }

            if (File.Exists(filePath))
                return filePath;
            else
                return string.Empty;
        }

        /// <summary>
        /// Moves or encrypts each image into the spooler directory and records only the file names,
        /// joined by ';', in PathImage, for example p1.png;p2.png. Encryption reuses
        /// this.Encrypt.Hash, so PutFile must have set Encrypt first. If it has not, nothing is
        /// written, PathImage becomes empty and the method returns false. Source files still
        /// present afterwards are deleted.
        /// </summary>
        public virtual bool PutImage(List<string> fileList)
        {
            bool cryption = false;
            string spoolerDirectory = SpoolerHelper.SpoolerDirectory;
            List<string> destFileList = new List<string>();

            if (AdConfig.Get("encrypt_file") == "1")
            {
                if (this.Encrypt == null)
                {
                    log.Error("Image encryption can't be made, because missing Encryption hash.");
                }
                else
                {
                    foreach (string path in fileList)
                    {
                        string spoolerPath = System.IO.Path.Combine(spoolerDirectory, System.IO.Path.GetFileName(path));
                        log.Info("Encrypt image to " + spoolerPath);
                        EncryptFile.Encrypt(path, spoolerPath, this.Encrypt.Hash);
                        if (File.Exists(spoolerPath))
                            destFileList.Add(System.IO.Path.GetFileName(spoolerPath));
                    }
                    cryption = true;
                }
            }
            else
            {
                foreach (string path in fileList)
                {
                    string spoolerPath = System.IO.Path.Combine(spoolerDirectory, System.IO.Path.GetFileName(path));
                    // File.Move throws when the destination exists, so an earlier image with the
                    // same name is removed first.
                    if (File.Exists(spoolerPath))
                    {
                        log.Info("File exists, delete " + spoolerPath);
                        File.Delete(spoolerPath);
                    }
                    log.Info("Move image to " + spoolerPath);
                    File.Move(path, spoolerPath);
                    if (File.Exists(spoolerPath))
                        destFileList.Add(System.IO.Path.GetFileName(spoolerPath));
                }
            }

            this.PathImage = string.Join(";", destFileList.ToArray());
            foreach (string path in fileList)
            {
                if (File.Exists(path)) File.Delete(path);
            }

            return cryption;
        }

        /// <summary>
        /// i is a zero-based index into the names in PathImage; empty entries are dropped, so
        /// ;a.png;; holds one entry. Returns the spooler path for plain images, or a decrypted copy
        /// in the temp directory that replaces any earlier copy of the same name. Returns an empty
        /// string when the index is out of range or the file is missing.
        /// </summary>
        public virtual string GetImage(int i)
        {
            List<string> list = (this.PathImage ?? string.Empty).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList<string>();
            if (list.Count > i)
            {
                string filePath;
                string spoolerPath = System.IO.Path.Combine(SpoolerHelper.SpoolerDirectory, list[i]);
                if (this.Encrypt == null)
                {
                    log.Info("Return source image");
                    filePath = spoolerPath;
                }
                else
                {
                    filePath = System.IO.Path.Combine(SpoolerHelper.TempDirectory, System.IO.Path.GetFileName(list[i]));
                    if (File.Exists(filePath))
                        File.Delete(filePath);
                    log.Info("Decrypt file to " + filePath);
                    EncryptFile.Decrypt(spoolerPath, filePath, this.Encrypt);
                }

                if (File.Exists(filePath))
                    return filePath;
            }
            return string.Empty;
        }

        /// <summary>
        /// Same lookup as GetImage but returns the bytes, decrypting into memory instead of into a
        /// temp file. Returns null when the index is out of range.
        /// </summary>
        public virtual byte[] GetImageContent(int i)
        {
            List<string> list = (this.PathImage ?? string.Empty).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList<string>();
            byte[] result = null;
            if (list.Count > i)
            {
                string spoolerPath = System.IO.Path.Combine(SpoolerHelper.SpoolerDirectory, list[i]);
                if (this.Encrypt == null)
                {
                    log.Info("Return source image");
                    result = File.ReadAllBytes(spoolerPath);
                }
                else
                {
                    log.Info("Decrypt file to stream");
                    using FileStream FileDest = new FileStream(System.IO.Path.Combine(SpoolerHelper.SpoolerDirectory, list[i]), FileMode.Open);
                    MemoryStream memory = new MemoryStream();
                    EncryptFile.DecryptStream(FileDest, memory, this.Encrypt);
                    FileDest.Close();
                    return memory.ToArray();
                }
            }
            return result;
        }

        /// <summary>
        /// Each call appends a new RpStatus row linked to this file and copies the type into
        /// LastStatus before saving, so the history and the latest value change together. LinkedId
        /// carries a related record id, such as the billing row id passed from RpBilling.Add.
        /// </summary>
        public virtual void SaveStatus(StatusType type, int LinkedId = 0, string description = null)
        {
            log.Info(string.Format("Setting file {0} status {1}", this.Path, type.ToString()));
            Model<RpStatus>.Create(new RpStatus(this, type, LinkedId, description));
            this.LastStatus = (short)type;
            this.Save();
        }

        /// <summary>
        /// Type is set before SaveStatus so that the Save inside it persists the new type together
        /// with the status.
        /// </summary>
        public virtual void SaveTypeAndStatus(FileType fileType, StatusType statusType, int LinkedId = 0, string description = null)
        {
            log.Info(string.Format("Setting file {0} type {1}", this.Path, fileType.ToString()));
            this.Type = (short)fileType;
            this.SaveStatus(statusType, LinkedId, description);
        }

        /// <summary>
        /// When the device has no Function string, every job passes. Otherwise each rule is a
        /// substring test on Function, and all rules run so every failing reason gets logged. For
        /// example, an A3 duplex job on a device whose Function lacks both A3 and Duplex logs two
        /// lines and returns false.
        /// </summary>
        public virtual bool checkFileForPrint(AdDevice device)
        {
            bool canSend = true;
            if (device.Function != null)
            {
                if (this.MediaSize == "A3Paper" && !device.Function.Contains("A3"))
                {
                    log.Info("Urządzenie nie wspiera drukowania A3 dla pracy " + this.ToString());
                    canSend = false;
                }

                if (this.Duplex == "Longside" || this.Duplex == "Shortside")
                {
                    if (!device.Function.Contains("Duplex"))
                    {
                        log.Info("Urządzenie nie wspiera drukowania dwustronnego dla pracy " + this.ToString());
                        canSend = false;
                    }
                }

                if (this.Language == "PS" && !device.Function.Contains("PS"))
                {
                    log.Info("Urządzenie nie wspiera formatu PostScript dla pracy " + this.ToString());
                    canSend = false;
                }
                else if (this.Language == "PCL6" && !device.Function.Contains("PCL6"))
                {
                    log.Info("Urządzenie nie wspiera formatu PCL6 dla pracy " + this.ToString());
                    canSend = false;
                }
            }
            return canSend;
        }

        public virtual void Remove()
        {
            // The DELETE type and status are saved first, so the record shows as deleted even when
            // removing the files below fails. File errors are only logged as warnings and never
            // thrown.
            this.SaveTypeAndStatus(FileType.DELETE, StatusType.DELETE);
            {
                try
                {
                    if (File.Exists(this.Path))
                        File.Delete(this.Path);
                    else
                        log.Warn(string.Format("Could not find file {0}", this.Path));
                }
                catch (Exception ex)
                {
                    log.Warn(ex);
                }
            }

            if (!string.IsNullOrEmpty(this.PathImage))
            {
                foreach (string image in this.PathImage.Split(';'))
                {
                    string path = System.IO.Path.Combine(SpoolerHelper.SpoolerDirectory, image);

                    try
                    {
                        if (File.Exists(path))
                            File.Delete(path);
                        else
                            log.Warn(string.Format("Could not find file picture {0}", path));
                    }
                    catch (Exception ex)
                    {
                        log.Warn(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a detached copy with the same Id and settings but a new Path, which is empty when
        /// none is given. Statuses is the same list instance, not a new one, and Encrypt and
        /// Project are not set on the copy.
        /// </summary>
        public virtual FwFile Copy(string path = null)
        {
            return new FwFile
            {
                Path = string.IsNullOrEmpty(path) ? string.Empty : path,
                Active = this.Active,
                Color = this.Color,
                Copies = this.Copies,
                Date = this.Date,
                Duplex = this.Duplex,
                Id = this.Id,
                LastStatus = this.LastStatus,
                MediaSize = this.MediaSize,
                Name = this.Name,
                Page = this.Page,
                PathImage = this.PathImage,
                Statuses = this.Statuses,
                Type = this.Type,
                User = this.User,
                UserId = this.UserId,
                Language = this.Language
            };
        }

        /// <summary>
        /// Finds the file whose stored path ends with Filename and belongs to UserId; skipNew also
        /// excludes files still of type NEW. Returns null when nothing matches or when the query
        /// throws, because the exception is only logged.
        /// </summary>
        public static FwFile GetFileByNameAndUser(string Filename, int UserId, CacheMode cacheMode = CacheMode.Normal, bool skipNew = false)
        {
            FwFile file = null;
            try
            {
                using (ISession session = NHelper.GetSession())
                {
                    ICriteria crit = session.CreateCriteria<FwFile>();
                    crit = addSearchCriteria(crit, Filename, cacheMode, skipNew).Add(Restrictions.Eq("UserId", UserId));
                    file = crit.UniqueResult<FwFile>();
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            return file;
        }

        public static FwFile GetFileByName(string Filename, CacheMode cacheMode = CacheMode.Normal)
        {
            FwFile file = null;
            try
            {
                using (ISession session = NHelper.GetSession())
                {
                    ICriteria crit = session.CreateCriteria<FwFile>();
                    crit = addSearchCriteria(crit, Filename, cacheMode);
                    file = crit.UniqueResult<FwFile>();
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            return file;
        }

        private static ICriteria addSearchCriteria(ICriteria crit, string Filename, CacheMode cacheMode = CacheMode.Normal, bool skipNew = false)
        {
            // MatchMode.End makes this a LIKE '%Filename' match on the stored path, and only the
            // first row is fetched, so one of several matching files is returned.
            crit.SetFirstResult(0).SetMaxResults(1).Add(Restrictions.Like("_path", Filename, MatchMode.End));
            crit = SetCacheMode(crit, cacheMode);
            if (skipNew) crit.Add(Restrictions.Not(Restrictions.Eq("Type", (int)FileType.NEW)));
            return crit;
        }

        /// <summary>
        /// Counts all file rows of the user regardless of type or status. Errors are logged and
        /// give 0.
        /// </summary>
        public static int CountUserFiles(int id)
        {
            int result = 0;

            try
            {
                using (ISession session = NHelper.GetSession())
                {
                    ICriteria crit = session.CreateCriteria<FwFile>()
                                        .Add(Restrictions.Eq("UserId", id));
                    crit.SetProjection(Projections.RowCount());
                    result = (int)crit.UniqueResult();
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            return result;
        }

        public override string ToString()
        {
            return string.Format("{0} {1}", base.ToString(), this.Path ?? string.Empty);
        }

    }
}
