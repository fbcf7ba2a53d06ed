/*
 * Holds one string resource and splits its stored comment into a length limit, a workflow status
 * and free text; FormatComment joins those parts back in that order. Setting Comment overwrites
 * MaxLength and Status only when its text carries them, and otherwise keeps their earlier values.
 * IsReserved and NoTranslate read only the free-text part.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Tobii.GameHub.Tools.Localization.Rules;

namespace Tobii.GameHub.Tools.Localization
{
    public class LocalizationResource
    {
        private string _comment;
        private string _name;
        /// <summary>
        /// These are the status words recognised in a comment segment, compared after trimming and
        /// upper-casing.
        /// </summary>
        static readonly List<string> _keyWords = new List<string> { "NEW", "DELETED", "DELETE", "CHANGED" };

        public string Value { get; set; }
        public string Status { get; set; }
        public int MaxLength { get; set; }
        public bool IsReserved => LocalizationStatus.ContainsStatus(_comment, "RESERVED");
        public bool NoTranslate => LocalizationStatus.ContainsStatus(_comment, "NOTRANSLATE");
        /// <summary>
        /// Only the exact text DELETED counts here; a status of DELETE is not treated as deleted by
        /// this property.
        /// </summary>
        public bool IsDeleted => Status == "DELETED";

        public string Name
        {
            get  
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        /// <summary>
        /// Builds the comment from whichever parts are set, separated by " : ". For MaxLength 20,
        /// Status NEW and comment "Button label" it gives "MaxLength=20 : NEW : Button label",
        /// which the Comment setter parses back into the same three parts.
        /// </summary>
        public string FormatComment()
        {
            var sb = new StringBuilder();
            if (MaxLength > 0)
                sb.Append("MaxLength=" + MaxLength);

            if (!string.IsNullOrWhiteSpace(Status))
            {
                if (sb.Length != 0) sb.Append(" : ");
                sb.Append(Status);
            }

            if (!string.IsNullOrWhiteSpace(_comment))
            {
                if (sb.Length != 0) sb.Append(" : ");
                sb.Append(_comment);
            }

            return sb.ToString();
        }

        public string Comment
        {
            get
            {
                return _comment;
            }
            set
            {
                // Each colon-separated segment is classified on its own; a null value throws here.
                var split = value.Split(':');
                _comment = "";
                foreach (var splitValue in split)
                {
                    if (splitValue.Contains("="))
                    {
                        var pair = splitValue.Split('=');
                        int max;
                        int.TryParse(pair[1].Trim(), out max);
                        // Only a segment of the exact form MaxLength=<integer> sets the limit.
                        // "MaxLength=abc" or "a=b=c" falls through and is kept as free text.
                        if (pair.Length == 2 && pair[0].Trim() == "MaxLength" && int.TryParse(pair[1].Trim(), out max))
                        {
                            MaxLength = max;
                            continue;
                        }
                    }

                    if (_keyWords.Contains(splitValue.ToUpper().Trim()))
                    {
                        Status = splitValue.Trim();
                    }
                    else
                    {
                        // Free text is not concatenated: when several segments are plain text, the
                        // last trimmed one wins.
                        _comment = splitValue.Trim();
                    }
                }
            }
        }
    }
}
