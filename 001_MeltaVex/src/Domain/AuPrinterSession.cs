using System;

namespace MeltaVex.Domain
{
    /// <summary>
    /// Klasa informuje na temat logowania używytkonika do urządzenia (w tym jego stanu)
    /// </summary>
    public class AuPrinterSession : Model<AuPrinterSession>
    {

        /// <summary>
        /// Identyfikator sesji generowanej na urządzeniu
        /// </summary>
        public virtual string SessionId { get; set; }

        /// <summary>
        /// Opisuje z jakiego urzadzenia pochodzi próba logowania
        /// </summary>
        public virtual int DeviceId { get; set; }

        /// <summary>
        /// Opisuje użytkownika który został poprostu zalogoany w opcji autoryzacji
        /// </summary>
        public virtual int UserId { get; set; }

        /// <summary>
        /// Opisuje pomyslność autoryzacji ostatniej próby logowania
        /// </summary>
        public virtual int AuthId { get; set; }

        /// <summary>
        /// Stan aktywności z punktu widzenia urządzenia
        /// </summary>
        public virtual int State { get; set; }

        /// <summary>
        /// Opisuje czas ostatniej próby logowania z urządzenia
        /// </summary>
        public virtual DateTime LoginTime { get; set; }

        /// <summary>
        /// Login sessions of users on printing devices; UserId and DeviceId are plain integer ids,
        /// not mapped references, and no values are set here, so LoginTime keeps DateTime.MinValue
        /// until it is assigned.
        /// </summary>
        public AuPrinterSession()
        {
        }
    }
}
