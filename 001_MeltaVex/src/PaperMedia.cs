/*
 * Describes printer paper sizes as an enum plus two lookup tables, one in millimetres and one in
 * inches, and value types that carry a size in both units. MediaSize pairs a size type with its
 * dimensions. Its CreateFromMM and CreateFromInch factories snap measured dimensions to the first
 * table entry within a tolerance; otherwise they keep the measured numbers under DefaultPapersize.
 * IsGreater and IsGreaterOrSame compare two types by millimetre width and height. Every enum
 * member needs an entry in both tables, since lookups index them directly.
 */
using System;
using System.Collections.Generic;

namespace MeltaVex
{
    public static class PaperMedia
    {
        /// <summary>
        /// Millimetres per inch: divide millimetres by it to get inches, and multiply inches by it
        /// to get millimetres.
        /// </summary>
        public const float MMToInchRatio = 25.4f;

        /// <summary>
        /// The default size is A4 in both units: 210 x 297 mm and 8.3 x 11.7 in.
        /// </summary>
        private const float DefaultPapersizeWidth = 210;
        private const float DefaultPapersizeHeight = 297;

        private const float DefaultPapersizeWidthInch = 8.3f;
        private const float DefaultPapersizeHeightInch = 11.7f;

        /// <summary>
        /// Only the factories below set the private setters. default(MediaSize) has type
        /// LetterPaper (enum value 0) and zero dimensions.
        /// </summary>
        public struct MediaSize
        {
            public MediaSizeType Type { get; private set; }
            public MediaSizeValue Value { get; private set; }

            public static MediaSize CreateFromType(MediaSizeType type)
            {
                return new MediaSize { Type = type, Value = MediaSizeValue.CreateFromType(type) };
            }

            public static MediaSize CreateDefault()
            {
                return CreateFromType(MediaSizeType.DefaultPapersize);
            }

            /// <summary>
            /// Snaps to the first entry the dictionary enumerates whose width and height each
            /// differ by less than half an inch. For example, 8.4 x 11.6 in skips Letter (11.6 - 11
            /// = 0.6) and matches A4. Neighbours overlap: 7.0 x 10.0 matches JB5Paper before
            /// B5Paper is reached. Orientation matters, so 11 x 8.5 matches nothing and is kept as
            /// measured.
            /// </summary>
            public static MediaSize CreateFromInch(float width, float height)
            {
                // LetterPaper is only a placeholder; it is used only after found is set, and by
                // then a match has replaced it.
                var type = MediaSizeType.LetterPaper;
                bool found = false;
                foreach (var pair in SizesInInch)
                {
                    if (Math.Abs(width - pair.Value.Width) < .5 &&
                        Math.Abs(height - pair.Value.Height) < .5)
                    {
                        type = pair.Key;
                        found = true;
                        break;
                    }
                }
                if (found) return CreateFromType(type);
                else
                {
                    // Unmatched sizes are typed DefaultPapersize but keep the measured dimensions,
                    // not the A4 defaults.
                    return new MediaSize
                    {
                        Type = MediaSizeType.DefaultPapersize,
                        Value = MediaSizeValue.CreateFromInch(width, height)
                    };
                }
            }

            /// <summary>
            /// Uses the same snapping with a tolerance under 5 mm per side; for example, 212 x 300
            /// mm skips Letter (height off by 21) and becomes A4. B5Envelope and B5Paper share 176
            /// x 250 mm, so a match there gives whichever entry is enumerated first.
            /// </summary>
            public static MediaSize CreateFromMM(float width, float height)
            {
                var type = MediaSizeType.LetterPaper;
                bool found = false;
                foreach (var pair in SizesInMM)
                {
                    if (Math.Abs(width - pair.Value.Width) < 5 &&
                        Math.Abs(height - pair.Value.Height) < 5)
                    {
                        type = pair.Key;
                        found = true;
                        break;
                    }
                }
                if (found) return CreateFromType(type);
                else
                {
                    return new MediaSize
                    {
                        Type = MediaSizeType.DefaultPapersize,
                        Value = MediaSizeValue.CreateFromMM(width, height)
                    };
                }
            }
        }

        /// <summary>
        /// True only when both millimetre dimensions are strictly larger. A3 (297 x 420) is greater
        /// than A4 (210 x 297), but Legal (216 x 356) is not greater than Letter (216 x 279)
        /// because their widths are equal.
        /// </summary>
        public static bool IsGreater(MediaSizeType left, MediaSizeType right)
        {
            var leftSize = MediaSize.CreateFromType(left);
            var rightSize = MediaSize.CreateFromType(right);
            return leftSize.Value.MM.Height > rightSize.Value.MM.Height && leftSize.Value.MM.Width > rightSize.Value.MM.Width;
        }

        /// <summary>
        /// Same comparison using &gt;=, so equal types, and Legal against Letter, return true.
        /// </summary>
        public static bool IsGreaterOrSame(MediaSizeType left, MediaSizeType right)
        {
            var leftSize = MediaSize.CreateFromType(left);
            var rightSize = MediaSize.CreateFromType(right);
            return leftSize.Value.MM.Height >= rightSize.Value.MM.Height && leftSize.Value.MM.Width >= rightSize.Value.MM.Width;
        }

        /// <summary>
        /// Read-only width/height pair; outside this assembly only default values, which are 0 x 0,
        /// can be created.
        /// </summary>
        public struct MediaSizeWH
        {
            public float Width { get; }
            public float Height { get; }

            internal MediaSizeWH(float width, float height)
            {
                Width = width;
                Height = height;
            }
        }

        /// <summary>
        /// Holds one size in both units; the fields are public and writable, so nothing keeps them
        /// in agreement after creation.
        /// </summary>
        public struct MediaSizeValue
        {
            public MediaSizeWH MM;
            public MediaSizeWH Inch;

            /// <summary>
            /// Throws KeyNotFoundException for an enum value missing from either table, such as an
            /// integer cast outside the defined members.
            /// </summary>
            public static MediaSizeValue CreateFromType(MediaSizeType type)
            {
                return new MediaSizeValue
                {
                    MM = new MediaSizeWH(SizesInMM[type].Width, SizesInMM[type].Height),
                    Inch = new MediaSizeWH(SizesInInch[type].Width, SizesInInch[type].Height),
                };
            }

            /// <summary>
            /// Converts by division; for example, 210 mm / 25.4 gives about 8.27 in.
            /// </summary>
            public static MediaSizeValue CreateFromMM(float width, float height)
            {
                return new MediaSizeValue
                {
                    MM = new MediaSizeWH(width, height),
                    Inch = new MediaSizeWH(width / MMToInchRatio, height / MMToInchRatio),
                };
            }

            /// <summary>
            /// Converts by multiplication; for example, 8.5 in * 25.4 gives 215.9 mm.
            /// </summary>
            public static MediaSizeValue CreateFromInch(float width, float height)
            {
                return new MediaSizeValue
                {
                    MM = new MediaSizeWH(width * MMToInchRatio, height * MMToInchRatio),
                    Inch = new MediaSizeWH(width, height),
                };
            }
        }

        /// <summary>
        /// Members take the values 0 to 21 in declaration order, and DefaultPapersize is fixed at
        /// 96, so reordering members changes their integer values.
        /// </summary>
        public enum MediaSizeType
        {
            LetterPaper,    // US Letter 8 1/2 x 11 in
            LegalPaper,     // US Legal 8 1/2 x 14 in
            A4Paper,        // A4 Sheet, 210 x 297 mm
            ExecPaper,          // Executive, 7 1/4 x 10 1/2 in
            LedgerPaper,    // Tabloid, 11 x 17 in
            A3Paper,            // A3 sheet, 297 x 420 mm
            COM10Envelope,      // #10 Envelope, 4 1/8 x 9 1/2 in
            MonarchEnvelope,    // Monarch Envelope, 3 7/8 x 7 1/2 in
            C5Envelope,     // C5 Envelope, 162 x 229 mm
            DLEnvelope,     // DL Envelope, 110 x 220 mm
            JB4Paper,           // JIS B4 Sheet, 257 x 364 mm
            JB5Paper,           // JIS B5 Sheet, 182 x 257 mm
            B5Envelope,     // B5 Envelope, 176 x 250 mm
            B5Paper,            // B5 (ISO) Sheet, 176 x 250 mm
            JPostcard,      // Japanese Postcard, 100 x 148 mm
            JDoublePostcard,    // Double Japanese Postcard, 148 x 200 mm
            A5Paper,            // A5 sheet, 148 x 210 mm
            A6Paper,            // A6 sheet, 105 x 148 mm
            JB6Paper,           // JIS B6 Sheet, 128 x 182 mm
            JIS8KPaper,         // 8K JIS
            JIS16KPaper,        // 16K JIS
            JISExecPaper,       // 8.5 x 13 inch
            DefaultPapersize = 96
        }
        #region PAPER_SIZE

        /// <summary>
        /// Millimetre sizes are rounded to whole numbers, so Letter is 216 x 279 here, while 8.5 x
        /// 11 in converts to 215.9 x 279.4 mm.
        /// </summary>
        public static readonly Dictionary<MediaSizeType, MediaSizeWH> SizesInMM = new Dictionary<MediaSizeType, MediaSizeWH>
        {
            { MediaSizeType.LetterPaper, new MediaSizeWH(216f,279) },
            { MediaSizeType.LegalPaper, new MediaSizeWH(216,356) },
            { MediaSizeType.A4Paper, new MediaSizeWH(210,297) },
            { MediaSizeType.ExecPaper, new MediaSizeWH(184,267) },
            { MediaSizeType.LedgerPaper, new MediaSizeWH(279,432) },
            { MediaSizeType.A3Paper, new MediaSizeWH(297,420) },
            { MediaSizeType.COM10Envelope, new MediaSizeWH(105,241) },
            { MediaSizeType.MonarchEnvelope, new MediaSizeWH(98,191) },
            { MediaSizeType.C5Envelope, new MediaSizeWH(162,229) },
            { MediaSizeType.DLEnvelope, new MediaSizeWH(110,220) },
            { MediaSizeType.JB4Paper, new MediaSizeWH(257,364) },
            { MediaSizeType.JB5Paper, new MediaSizeWH(182,257) },
            { MediaSizeType.B5Envelope, new MediaSizeWH(176,250) },
            { MediaSizeType.B5Paper, new MediaSizeWH(176,250) },
            { MediaSizeType.JPostcard, new MediaSizeWH(100,148) },
            { MediaSizeType.JDoublePostcard, new MediaSizeWH(148,200) },
            { MediaSizeType.A5Paper, new MediaSizeWH(148,210) },
            { MediaSizeType.A6Paper, new MediaSizeWH(105,148) },
            { MediaSizeType.JB6Paper, new MediaSizeWH(128,182) },
            { MediaSizeType.JIS8KPaper, new MediaSizeWH(267,388) },
            { MediaSizeType.JIS16KPaper, new MediaSizeWH(194,267) },
            { MediaSizeType.JISExecPaper, new MediaSizeWH(216,330) },
            { MediaSizeType.DefaultPapersize, new MediaSizeWH(DefaultPapersizeWidth, DefaultPapersizeHeight) }
        };

        /// <summary>
        /// Inch sizes are rounded separately from the millimetre table, so the two can disagree
        /// slightly: A4's 8.3 in is 210.82 mm, not 210.
        /// </summary>
        public static readonly Dictionary<MediaSizeType, MediaSizeWH> SizesInInch = new Dictionary<MediaSizeType, MediaSizeWH>
        {
            { MediaSizeType.LetterPaper, new MediaSizeWH(8.5f, 11) },
            { MediaSizeType.LegalPaper, new MediaSizeWH(8.5f, 14) },
            { MediaSizeType.A4Paper, new MediaSizeWH(8.3f, 11.7f) },
            { MediaSizeType.ExecPaper, new MediaSizeWH(7.25f, 10.5f) },
            { MediaSizeType.LedgerPaper, new MediaSizeWH(11, 17) },
            { MediaSizeType.A3Paper, new MediaSizeWH(11.7f, 16.5f) },
            { MediaSizeType.COM10Envelope, new MediaSizeWH(4.1f, 9.5f) },
            { MediaSizeType.MonarchEnvelope, new MediaSizeWH(3.9f, 7.5f) },
            { MediaSizeType.C5Envelope, new MediaSizeWH(6.4f, 9) },
            { MediaSizeType.DLEnvelope, new MediaSizeWH(4.33f, 8.66f) },
            { MediaSizeType.JB4Paper, new MediaSizeWH(10.12f, 14.33f) },
            { MediaSizeType.JB5Paper, new MediaSizeWH(7.17f, 10.12f) },
            { MediaSizeType.B5Envelope, new MediaSizeWH(6.9f, 9.8f) },
            { MediaSizeType.B5Paper, new MediaSizeWH(6.9f, 9.8f) },
            { MediaSizeType.JPostcard, new MediaSizeWH(3.93f, 5.83f) },
            { MediaSizeType.JDoublePostcard, new MediaSizeWH(5.83f, 7.88f) },
            { MediaSizeType.A5Paper, new MediaSizeWH(5.83f, 8.27f) },
            { MediaSizeType.A6Paper, new MediaSizeWH(4.13f, 5.83f) },
            { MediaSizeType.JB6Paper, new MediaSizeWH(5.04f, 7.17f) },
            { MediaSizeType.JIS8KPaper, new MediaSizeWH(10.5f, 15.25f) },
            { MediaSizeType.JIS16KPaper, new MediaSizeWH(7.67f, 10.5f) },
            { MediaSizeType.JISExecPaper, new MediaSizeWH(8.5f, 13) },
            { MediaSizeType.DefaultPapersize, new MediaSizeWH(DefaultPapersizeWidthInch, DefaultPapersizeHeightInch) }
        };

        #endregion
    }
}
