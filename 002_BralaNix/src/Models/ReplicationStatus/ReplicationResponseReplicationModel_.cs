/*
 * One location's replication status row, with a display color chosen from its status text.
 */
using System;
using Xamarin.Forms;

namespace BralaNix.Models.ReplicationStatus
{
    public class ReplicationResponseModel
    {
        public string locationCode { get; set; }
        public string description { get; set; }
        public string status { get; set; }

        public Object borderColor { get; set; }

        /// <summary>
        /// The check ignores case: "Error" or "ERROR" gives Color.Red, and any other text gives the
        /// second color. A null status throws NullReferenceException.
        /// </summary>
        public Color StatusColor
        {
            get
            {
                if (status.ToLower().Equals("error"))
                {
                    return Color.Red;
                }
                else
                {
                    return Color.FromHex("#2665BA");
                }
            }
        }
    }

    public class ReplicationRequestModel
    {
        public string Status { get; set; }
    }
}
