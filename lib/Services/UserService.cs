/*
 * Manages user accounts stored as name=hash lines. Save and Delete read the whole file, change one
 * entry and rewrite it under a lock. Validate and GetUserNames read the file without the lock.
 * Passwords are compared only by their SHA-256 hex digests.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Qualero.LineGene.Commons;

namespace Qualero.LineGene.Services
{
    /// <summary>
    /// The user accounts, kept in Config/users.properties as name=SHA-256 hex of the password.
    /// </summary>
    public static class UserService
    {
        private static readonly object _fileLock = new object();

        private static string FilePath
        {
            get { return Path.Combine(AppHelper.Config.GetConfigDir(), "users.properties"); }
        }

        public static IList<string> GetUserNames()
        {
            return PropertiesReader.Read(FilePath).Keys.ToList();
        }

        /// <summary>
        /// Adds the user, or sets a new password for an existing one.
        /// </summary>
        public static void Save(string name, string password)
        {
            // The lock stops two saves or deletes in this process from both reading the old file,
            // where one would overwrite the other's change.
            lock (_fileLock)
            {
                Dictionary<string, string> users = PropertiesReader.Read(FilePath);
                users[name] = Hash(password);
                Write(users);
            }
        }

        public static void Delete(string name)
        {
            lock (_fileLock)
            {
                Dictionary<string, string> users = PropertiesReader.Read(FilePath);
                users.Remove(name);
                Write(users);
            }
        }

        public static bool Validate(string name, string password)
        {
            string hash;
            // An unknown name fails before any hashing; name lookup is case-sensitive, since the
            // dictionary uses default string comparison.
            return PropertiesReader.Read(FilePath).TryGetValue(name, out hash) && hash == Hash(password);
        }

        private static void Write(Dictionary<string, string> users)
        {
            // Creates Config when absent, so the first Save on an empty directory succeeds.
            Directory.CreateDirectory(AppHelper.Config.GetConfigDir());
            File.WriteAllLines(FilePath, users.Select(u => u.Key + "=" + u.Value));
        }

        private static string Hash(string password)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] bytes = sha.ComputeHash(Encoding.UTF8.GetBytes(password));
                // Two lowercase hex digits per byte give a 64-character string, the same form
                // Write stores.
                return string.Concat(bytes.Select(b => b.ToString("x2")));
            }
        }
    }
}
