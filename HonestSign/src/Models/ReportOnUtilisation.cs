/*
 * Display record of a utilisation report for marking codes. It holds the product group, code type,
 * expiry date, flags for shelf life over 72 hours, use in production and variable weight, the
 * status, and the codes with a separately stored count. Product group, code type and status are
 * objects that pair API values with display text, which their ToString shows in grid cells.
 */
using System;
using System.Collections.Generic;

namespace HonestSign.Models
{
    [Serializable()]
    public class ReportOnUtilisation
    {
        [System.ComponentModel.DisplayName("ID")]
        public string ReportId { get; set; }
        [System.ComponentModel.DisplayName("Дата формирования")]
        public DateTime DateOfFormation { get; set; }
        [System.ComponentModel.DisplayName("Товарная группа")]
        public ProductGroupItem ProductGroup { get; set; }
        [System.ComponentModel.DisplayName("Тип КМ")]
        public CisTypeItem CisType { get; set; }
        [System.ComponentModel.DisplayName("Годен до")]
        public DateTime ExpDate { get; set; }
        [System.ComponentModel.DisplayName("Срок хранения более 72 ч.")]
        public bool IsMore72 { get; set; }
        [System.ComponentModel.DisplayName("КМ использованы на производстве")]
        public bool UsedInProduction { get; set; }
        [System.ComponentModel.DisplayName("Кол-во КМ")]
        public int CodesCount { get; set; }
        [System.ComponentModel.DisplayName("КМ")]
        public List<string> Codes { get; set; }
        [System.ComponentModel.DisplayName("Переменный вес")]
        public bool IsWeight { get; set; }
        [System.ComponentModel.DisplayName("Статус")]
        public ReportStatus Status { get; set; }
    }
}
