/*
 * Stores administrator accounts. AdminUser holds a name, a password hash, an impersonation string
 * and a user type, and each property setter raises a change notification through
 * OnPropertyChanged. UserList keeps the accounts in one list. AddUser re-sorts that list by name,
 * while ResetPassword and EditUser change entries where they sit. ResetPassword receives hash
 * bytes ready-made, but EditUser receives plain text and hashes it with SHA-256 over its UTF-8
 * bytes. The indexes that RemoveUser and EditUser take are positions in the current list order, so
 * they shift after any AddUser sort or ResetPassword move.
 */
using MelviLix.Node.Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;

namespace MelviLix.Data
{
    [Serializable]
    public class AdminUser : NodeBase
    {
        private bool _administrator;
        private string _userName;
        private byte[] _passwordHash;
        private string _impersonateUser;
        private UserType _userType;

        /// <summary>
        /// Defaults describe the built-in administrator. PasswordHash stays null, so ResetPassword
        /// can never match this user until EditUser sets a non-empty password.
        /// </summary>
        public AdminUser()
        {
            UserName = "Administrator";
            Administrator = true;
            ImpersonateUser = string.Empty;
            UserType = UserType.Administrator;
        }

        /// <summary>
        /// Deserialization path: the body assigns nothing, so the defaults of the parameterless
        /// constructor are not applied here.
        /// </summary>
        public AdminUser(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
        {
        }

        public bool Administrator
        {
            get { return _administrator; }
            set
            {
                _administrator = value;
                OnPropertyChanged("Administrator");
            }
        }

        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                OnPropertyChanged("UserName");
            }
        }

        public byte[] PasswordHash
        {
            get { return _passwordHash; }
            set
            {
                _passwordHash = value;
                OnPropertyChanged("PasswordHash");
            }
        }

        public string ImpersonateUser
        {
            get { return _impersonateUser; }
            set
            {
                _impersonateUser = value;
                OnPropertyChanged("ImpersonateUser");
            }
        }

        public UserType UserType
        {
            get { return _userType; }
            set
            {
                _userType = value;
                OnPropertyChanged("UserType");
            }
        }

        public override string ToString()
        {
            // Renders the name followed by the impersonation value in brackets, so a fresh default
            // user shows as "Administrator ()".
            return UserName + " (" + ImpersonateUser + ")";
        }
    }

    [Serializable]
    public class UserList
    {
        private List<AdminUser> mUserArray = new List<AdminUser>();

        public List<AdminUser> UserArray
        {
            get
            {
                return mUserArray;
            }
            set
            {
                mUserArray = value;
            }
        }


        /// <summary>
        /// Orders users by UserName with String.Compare, which is culture-sensitive and places null
        /// names before any text.
        /// </summary>
        public class ArraySorter : IComparer<AdminUser>
        {
            public int Compare(AdminUser x, AdminUser y)
            {
                return String.Compare(x.UserName, y.UserName);
            }
        }

        /// <summary>
        /// Matches on both name and byte-for-byte hash equality. A null stored hash yields null
        /// from the ?. call, which is not true, so that user never matches. If several entries
        /// match, the last one wins.
        /// </summary>
        public bool ResetPassword(string userName, byte[] oldPass, byte[] newPass)
        {
            int index = -1;

            for (int i = 0; i < mUserArray.Count; i++)
            {
                if (mUserArray[i].UserName == userName && mUserArray[i].PasswordHash?.SequenceEqual(oldPass) == true)
                {
                    index = i;
                }
            }

            if ((index > -1) && (index < mUserArray.Count))
            {
                AdminUser temp = mUserArray[index];
                temp.PasswordHash = newPass;
                // The updated user is moved to the end of the list, so the list is no longer
                // sorted by name until the next AddUser, and every later index shifts down by one.
                mUserArray.RemoveAt(index);
                mUserArray.Add(temp);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Appends and then re-sorts the whole list, so the new user's index depends on its name.
        /// Duplicates are not checked, and the result is always true.
        /// </summary>
        public bool AddUser(AdminUser ud)
        {
            mUserArray.Add(ud);

            ArraySorter s = new ArraySorter();

            mUserArray.Sort(s);
            return true;
        }

        public void RemoveUser(int index)
        {
            mUserArray.RemoveAt(index);
        }

        /// <summary>
        /// A null or empty password leaves the existing hash unchanged. The themeNameRemote
        /// argument is stored as ImpersonateUser.
        /// </summary>
        public void EditUser(int index, string userName, string password, UserType ut, string themeNameRemote)
        {
            AdminUser au = mUserArray[index];
            au.UserName = userName;
            if (!string.IsNullOrEmpty(password))
            {
                using (SHA256 sha = SHA256.Create())
                {
                    au.PasswordHash = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(password));
                }
            }
            au.ImpersonateUser = themeNameRemote;
            au.UserType = ut;
            mUserArray[index] = au;
        }
    }
}
