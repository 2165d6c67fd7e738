/*
 * Plain holder for the four string fields of an OMS connection response.
 */
namespace HonestSign
{
    public class OmsConnectionResponse
    {
        public string Status { get; set; }
        public string OmsConnection { get; set; }
        public string Name { get; set; }
        public string RejectionReason { get; set; }
    }
}
