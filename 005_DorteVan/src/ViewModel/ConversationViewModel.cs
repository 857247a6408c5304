/*
 * Holds the bindable state of one conversation entry in a chat list. Nearly every property keeps
 * its value in a private field and raises a property-changed notification only when a new value
 * differs from the stored one, so bound views refresh just on real changes. The last message's
 * creation time is stored in milliseconds and read out as text, which MangoHelper.GetTime produces
 * from whole seconds. Setting the milliseconds raises the change for that text. Cleanup clears
 * most properties through their own setters, then calls the base cleanup.
 */
using DorteVan.HelperClasses;
using System.Windows;
using System.Windows.Media.Imaging;


namespace DorteVan.ViewModel
{
    public class ConversationViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        #region Properties

        /// <summary>
        /// Each of these fields backs the public property of matching name. Outside Cleanup,
        /// nothing in this class assigns them except their setters, so the equality check in each
        /// setter is the only gate on notifications.
        /// </summary>
        private string _ackImagePath;
        private BitmapImage _chatImage;
        private int _chatPresenceType;
        private int _chatType;
        private string _convSubType;
        private string _convType;
        private string _createdAt;
        private int _creatorId;
        private string _customStatus;
        /// <summary>
        /// These visibility and colour values are kept as plain strings, not enum or brush types,
        /// so a setter compares them by text and any binding must accept the string form.
        /// </summary>
        private string _gridProfileImageVisibility;
        private string _gridProfilePlaceHolderColor;
        private string _gridProfilePlaceHolderVisibility;
        private bool _hasDefaultPhoto;
        private int _id;
        private bool _isGroup;
        private bool _isMuted;
        private bool _isUnread;
        private string _lastMessage;
        /// <summary>
        /// _lastMessage and _lastMsg are separate fields with separate properties. Setting one does
        /// not change or notify the other, and Cleanup resets only LastMsg.
        /// </summary>
        private string _lastMsg;
        private string _lastMsgCreatedAt;
        private long _lastMsgCreatedTimeInMilliseconds;
        private string _lastMsgDeliveryStatus;
        private string _lastMsgSenderId;
        private string _lastMsgSenderName;
        private string _muteEndTime;
        private string _name;
        private string _otherUserId;
        private string _photoUrl;
        private string _platform;
        private string _presenceId;
        private string _profileNameForPlaceholder;
        private string _unreadMessageImagePath;
        private string _updatedAt;
        private string _userPresenceImagePath;
        private string _mutedIconPath;
        private bool _isAckImageVisible;
        public string AckImagePath
        {
            get => _ackImagePath;
            set
            {
                // String == compares content, so assigning an equal string held in another
                // instance raises nothing. Null and empty are different values, so a change from
                // null to "" does raise a notification.
                if (_ackImagePath == value) return;
                _ackImagePath = value;
                RaisePropertyChanged(nameof(AckImagePath));
            }
        }
        /// <summary>
        /// Kept apart from AckImagePath, so setting a path does not show the image. Cleanup resets
        /// both to false and empty.
        /// </summary>
        public bool IsAckImageVisible
        {
            get => _isAckImageVisible;
            set
            {
                if (_isAckImageVisible == value) return;
                _isAckImageVisible = value;
                RaisePropertyChanged(nameof(IsAckImageVisible));
            }
        }
        public BitmapImage ChatImage
        {
            get => _chatImage;
            set
            {
                // The static Equals handles null on either side. Assigning null when the field is
                // already null raises nothing, and null against a non-null image counts as a
                // change.
                if (Equals(_chatImage, value)) return;
                _chatImage = value;
                RaisePropertyChanged(nameof(ChatImage));
            }
        }

        public int ChatPresenceType
        {
            get => _chatPresenceType;
            set
            {
                if (_chatPresenceType == value) return;
                _chatPresenceType = value;
                RaisePropertyChanged(nameof(ChatPresenceType));
            }
        }

        public int ChatType
        {
            get => _chatType;
            set
            {
                if (_chatType == value) return;
                _chatType = value;
                RaisePropertyChanged(nameof(ChatType));
            }
        }

        public string ConvSubType
        {
            get => _convSubType;
            set
            {
                if (_convSubType == value) return;
                _convSubType = value;
                RaisePropertyChanged(nameof(ConvSubType));
            }
        }

        public string ConvType
        {
            get => _convType;
            set
            {
                if (_convType == value) return;
                _convType = value;
                RaisePropertyChanged(nameof(ConvType));
            }
        }

        public string CreatedAt
        {
            get => _createdAt;
            set
            {
                if (_createdAt == value) return;
                _createdAt = value;
                RaisePropertyChanged(nameof(CreatedAt));
            }
        }

        public int CreatorId
        {
            get => _creatorId;
            set
            {
                if (_creatorId == value) return;
                _creatorId = value;
                RaisePropertyChanged(nameof(CreatorId));
            }
        }

        public string CustomStatus
        {
            get => _customStatus;
            set
            {
                if (_customStatus == value) return;
                _customStatus = value;
                RaisePropertyChanged(nameof(CustomStatus));
            }
        }

        public string GridProfileImageVisibility
        {
            get => _gridProfileImageVisibility;
            set
            {
                if (_gridProfileImageVisibility == value) return;
                _gridProfileImageVisibility = value;
                RaisePropertyChanged(nameof(GridProfileImageVisibility));
            }
        }
        public string GridProfilePlaceHolderColor
        {
            get => _gridProfilePlaceHolderColor;
            set
            {
                if (_gridProfilePlaceHolderColor == value) return;
                _gridProfilePlaceHolderColor = value;
                RaisePropertyChanged(nameof(GridProfilePlaceHolderColor));
            }
        }
        public string GridProfilePlaceHolderVisibility
        {
            get => _gridProfilePlaceHolderVisibility;
            set
            {
                if (_gridProfilePlaceHolderVisibility == value) return;
                _gridProfilePlaceHolderVisibility = value;
                RaisePropertyChanged(nameof(GridProfilePlaceHolderVisibility));
            }
        }
        public bool HasDefaultPhoto
        {
            get => _hasDefaultPhoto;
            set
            {
                if (_hasDefaultPhoto == value) return;
                _hasDefaultPhoto = value;
                RaisePropertyChanged(nameof(HasDefaultPhoto));
            }
        }

        /// <summary>
        /// Cleanup sets this back to 0, which is also the default for a new instance, so 0 is what
        /// an unset or cleared entry reports.
        /// </summary>
        public int Id
        {
            get => _id;
            set
            {
                if (_id == value) return;
                _id = value;
                RaisePropertyChanged(nameof(Id));
            }
        }

        public bool IsGroup
        {
            get => _isGroup;
            set
            {
                if (_isGroup == value) return;
                _isGroup = value;
                RaisePropertyChanged(nameof(IsGroup));
            }
        }

        public bool IsMuted
        {
            get => _isMuted;
            set
            {
                if (_isMuted == value) return;
                _isMuted = value;
                RaisePropertyChanged(nameof(IsMuted));
            }
        }

        public bool IsUnread
        {
            get => _isUnread;
            set
            {
                if (_isUnread == value) return;
                _isUnread = value;
                RaisePropertyChanged(nameof(IsUnread));
            }
        }

        public string LastMessage
        {
            get => _lastMessage;
            set
            {
                if (_lastMessage == value) return;
                _lastMessage = value;
                RaisePropertyChanged(nameof(LastMessage));
            }
        }

        public string LastMsg
        {
            get => _lastMsg;
            set
            {
                if (_lastMsg == value) return;
                _lastMsg = value;
                RaisePropertyChanged(nameof(LastMsg));
            }
        }
        //I take milliseconds as argument....but I will be doing a value change event on seconds because
        //the time is calculated in seconds in the GetTime method
        public long LastMsgCreatedTimeInMilliseconds
        {
            get => _lastMsgCreatedTimeInMilliseconds;
            set
            {
                // Assigning the same millisecond count again returns here, so no refresh of the
                // formatted time is requested.
                if (_lastMsgCreatedTimeInMilliseconds == value) return;
                _lastMsgCreatedTimeInMilliseconds = value;
                // Only the formatted LastMsgCreatedAt is notified. This property raises no
                // notification under its own name, so a binding to the raw milliseconds is not
                // told of changes.
                RaisePropertyChanged(nameof(LastMsgCreatedAt));
            }
        }
        public string LastMsgCreatedAt
        {
            // Recomputed on every read from the millisecond field. Integer division truncates
            // toward zero: 90500 ms gives 90, and 1000 to 1999 ms all give 1. The seconds are
            // passed as a string. A fresh instance holds 0, so "0" is passed until the
            // milliseconds are set.
            get => MangoHelper.GetTime((_lastMsgCreatedTimeInMilliseconds / 1000).ToString());

            // Private, so only code inside this class can assign it. It writes the backing field
            // and raises the notification for LastMsgCreatedAt.
            private set
            {
                if (_lastMsgCreatedAt == value) return;
                _lastMsgCreatedAt = value;
                RaisePropertyChanged(nameof(LastMsgCreatedAt));
            }
        }

        public string LastMsgDeliveryStatus
        {
            get => _lastMsgDeliveryStatus;
            set
            {
                if (_lastMsgDeliveryStatus == value) return;
                _lastMsgDeliveryStatus = value;
                RaisePropertyChanged(nameof(LastMsgDeliveryStatus));
            }
        }

        public string LastMsgSenderId
        {
            get => _lastMsgSenderId;
            set
            {
                if (_lastMsgSenderId == value) return;
                _lastMsgSenderId = value;
                RaisePropertyChanged(nameof(LastMsgSenderId));
            }
        }

        public string LastMsgSenderName
        {
            get => _lastMsgSenderName;
            set
            {
                if (_lastMsgSenderName == value) return;
                _lastMsgSenderName = value;
                RaisePropertyChanged(nameof(LastMsgSenderName));
            }
        }

        public string MuteEndTime
        {
            get => _muteEndTime;
            set
            {
                if (_muteEndTime == value) return;
                _muteEndTime = value;
                RaisePropertyChanged(nameof(MuteEndTime));
            }
        }

        public string MutedIconPath
        {
            get => _mutedIconPath;
            set
            {
                if (_mutedIconPath == value) return;
                _mutedIconPath = value;
                RaisePropertyChanged(nameof(MutedIconPath));
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                if (_name == value) return;
                _name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }
        public string OtherUserId
        {
            get => _otherUserId;
            set
            {
                if (_otherUserId == value) return;
                _otherUserId = value;
                RaisePropertyChanged(nameof(OtherUserId));
            }
        }

        public string PhotoUrl
        {
            get => _photoUrl;
            set
            {
                if (_photoUrl == value) return;
                _photoUrl = value;
                RaisePropertyChanged(nameof(PhotoUrl));
            }
        }

        public string Platform
        {
            get => _platform;
            set
            {
                if (_platform == value) return;
                _platform = value;
                RaisePropertyChanged(nameof(Platform));
            }
        }

        public string PresenceId
        {
            get => _presenceId;
            set
            {
                if (_presenceId == value) return;
                _presenceId = value;
                RaisePropertyChanged(nameof(PresenceId));
            }
        }
        public string ProfileNameForPlaceholder
        {
            get => _profileNameForPlaceholder;
            set
            {
                if (_profileNameForPlaceholder == value) return;
                _profileNameForPlaceholder = value;
                RaisePropertyChanged(nameof(ProfileNameForPlaceholder));
            }
        }

        public string UnreadMessageImagePath
        {
            get => _unreadMessageImagePath;
            set
            {
                if (_unreadMessageImagePath == value) return;
                _unreadMessageImagePath = value;
                RaisePropertyChanged(nameof(UnreadMessageImagePath));
            }
        }
        public string UpdatedAt
        {
            get => _updatedAt;
            set
            {
                if (_updatedAt == value) return;
                _updatedAt = value;
                RaisePropertyChanged(nameof(UpdatedAt));
            }
        }

        public string UserPresenceImagePath
        {
            get => _userPresenceImagePath;
            set
            {
                if (_userPresenceImagePath == value) return;
                _userPresenceImagePath = value;
                RaisePropertyChanged(nameof(UserPresenceImagePath));
            }
        }

        /// <summary>
        /// Declared apart from the other fields, but it follows the same change-check pattern.
        /// Cleanup does not reset it, so a reused instance keeps its download flag.
        /// </summary>
        private bool _isPhotoDownloaded;
        public bool IsPhotoDownloaded
        {
            get => _isPhotoDownloaded;
            set
            {
                if (_isPhotoDownloaded == value) return;
                _isPhotoDownloaded = value;
                RaisePropertyChanged(nameof(IsPhotoDownloaded));
            }
        }

        /// <summary>
        /// Resets the entry so the instance can be cleared or reused. ChatPresenceType, ChatType,
        /// HasDefaultPhoto, LastMessage, MutedIconPath, Platform, PresenceId, the grid visibility
        /// strings, IsPhotoDownloaded and the millisecond time are not touched and keep their
        /// values.
        /// </summary>
        public override void Cleanup()
        {
            // Each reset goes through its setter, so only values that actually change raise
            // notifications. Views still bound to this instance see the cleared values, and
            // strings become "" rather than null.
            Id = 0;
            CreatorId = 0;
            IsUnread = false;
            PhotoUrl = string.Empty;
            Name = string.Empty;
            IsGroup = false;
            ConvType = string.Empty;
            ConvSubType = string.Empty;
            LastMsg = string.Empty;
            LastMsgSenderId = string.Empty;
            LastMsgSenderName = string.Empty;
            LastMsgDeliveryStatus = string.Empty;
            UpdatedAt = string.Empty;
            CreatedAt = string.Empty;
            MuteEndTime = string.Empty;
            IsMuted = false;
            CustomStatus = string.Empty;
            OtherUserId = string.Empty;
            LastMsgCreatedAt = string.Empty;
            UnreadMessageImagePath = string.Empty;
            // Setting null through the setter raises a notification only if an image was held.
            ChatImage = null;
            UserPresenceImagePath = string.Empty;
            AckImagePath = string.Empty;
            GridProfilePlaceHolderColor = string.Empty;
            ProfileNameForPlaceholder = string.Empty;
            IsAckImageVisible = false;
            // Called after every reset so the base cleanup runs once this instance's own state has
            // been cleared.
            base.Cleanup();
        }
        #endregion
    }
}
