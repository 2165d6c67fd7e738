/*
 * Plain data holder pairing a list of marking codes with two identifiers, all settable.
 */
using System.Collections.Generic;
using System.Security.Cryptography;

using Newtonsoft.Json;

namespace HonestSign
{
    public class MarkingCodesFromOrderResponse
    {
        public string OmsId { get; set; }
        /// <summary>
        /// Stays null until assigned, since no constructor or initializer creates the list.
        /// </summary>
        public List<string> Codes { get; set; }
        public string BlockId { get; set; }
    }
}
