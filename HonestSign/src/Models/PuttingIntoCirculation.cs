/*
 * Record of one putting-into-circulation document, used for display and serialization. It holds
 * the taxpayer numbers (INN) of the participant, producer and owner, the production date, the VSD
 * number, the TN VED code, a document's type, number and date, and the list of marking codes. Grid
 * column captions come from the DisplayName attributes. CertificateType holds both the API value
 * and the text shown in the grid.
 */
using System;
using System.Collections.Generic;

namespace HonestSign.Models
{
    [Serializable()]
    public class PuttingIntoCirculation
    {
        [System.ComponentModel.DisplayName("УИД")]
        public string Identifier { get; set; }
        [System.ComponentModel.DisplayName("ИНН участника оборота")]
        public string ParticipantINN { get; set; }
        [System.ComponentModel.DisplayName("ИНН производителя")]
        public string ProducerINN { get; set; }
        [System.ComponentModel.DisplayName("ИНН собственника")]
        public string OwnerINN { get; set; }
        [System.ComponentModel.DisplayName("Дата производства")]
        public DateTime ProductionDate { get; set; }
        [System.ComponentModel.DisplayName("Номер ВСД")]
        public string VsdNumber { get; set; }
        [System.ComponentModel.DisplayName("ТН ВЭД")]
        public string TnvedCode { get; set; }
        [System.ComponentModel.DisplayName("Тип документа")]
        public CertificateType CertificateType { get; set; }
        [System.ComponentModel.DisplayName("Номер документа")]
        public string CertificateNumber { get; set; }
        [System.ComponentModel.DisplayName("Дата документа")]
        public DateTime CertificateDate { get; set; }
        [System.ComponentModel.DisplayName("КМ")]
        public List<string> Codes { get; set; }
    }
}
