/*
 * Describes one user as string properties marked for both data-contract and binary serialization,
 * and produces independent copies through Clone.
 */
using System;
using System.Runtime.Serialization;

namespace DorteVan.Data
{
    [Serializable]
    [DataContract]
    public class UserData : ICloneable
    {
        [DataMember]
        public string id { get; set; }
        [DataMember]
        public string name { get; set; }
        [DataMember]
        public string email { get; set; }
        [DataMember]
        public string has_accepted { get; set; }
        [DataMember]
        public string presence_option_id { get; set; }
        [DataMember]
        public string custom_presence { get; set; }
        [DataMember]
        public string photo { get; set; }
        [DataMember]
        public string presence_string { get; set; }
        [DataMember]
        public string user_mention { get; set; }
        [DataMember]
        public string user_type { get; set; }
        [DataMember]
        public string image_url { get; set; }
        [DataMember]
        public string has_default_photo { get; set; }

        /// <summary>
        /// presence_string and user_mention are not set here, so they start as null, while every
        /// other property starts empty.
        /// </summary>
        public UserData()
        {
            id = string.Empty;
            name = string.Empty;
            email = string.Empty;
            has_accepted = string.Empty;
            presence_option_id = string.Empty;
            custom_presence = string.Empty;
            photo = string.Empty;
            image_url = string.Empty;
            has_default_photo = string.Empty;
            user_type = string.Empty;
        }

        #region ICloneable Members

        /// <summary>
        /// The interface method forwards to the typed Clone, so both calls return the same kind of
        /// copy.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public UserData Clone()
        {
            // MemberwiseClone makes a shallow copy. Since every property is a string, editing the
            // copy's properties leaves the original unchanged.
            return (UserData)MemberwiseClone();
        }

        #endregion        
    }
}
