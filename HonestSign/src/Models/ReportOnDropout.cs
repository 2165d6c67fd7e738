/*
 * Display record of a dropout report: its id, creation date, product group, reason, status, code
 * count and code list. CodesCount is stored apart from Codes and is not derived from it here.
 */
using System;
using System.Collections.Generic;

namespace HonestSign.Models
{
    [Serializable()]
    public class ReportOnDropout
    {
        [System.ComponentModel.DisplayName("ID")]
        public string ReportId { get; set; } //отчет о выводе
        [System.ComponentModel.DisplayName("Дата формирования")]
        public DateTime DateOfFormation { get; set; } // Дата формирования
        [System.ComponentModel.DisplayName("Товарная группа")]
        public ProductGroupItem ProductGroup { get; set; }
        [System.ComponentModel.DisplayName("Причина")]
        public DropoutReason DropoutReason { get; set; }       
        [System.ComponentModel.DisplayName("Статус")]
        public ReportStatus Status { get; set; }
        [System.ComponentModel.DisplayName("Кол-во КМ")]
        public int CodesCount { get; set; }
        [System.ComponentModel.DisplayName("КМ")]
        public List<string> Codes { get; set; }
    }
}
