/*
 * Launches Android ACTION_SEND share and email intents from a Context. Bitmap overloads first
 * write the image to a JPEG file through PathForBitmap and pass its path on. The core Share then
 * either filters installed send targets by lowercase substrings of their package or activity
 * names, or, with no filter list, fires one untargeted send intent. Per-network helpers try a
 * fixed package name first and fall back to a broader substring list when nothing matched. Results
 * report whether an intent was started, except on the untargeted path, which returns false.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Content;
using Android.Graphics;
using Environment = Android.OS.Environment;
using Android.Views;
using Android.Widget;
using System.IO;

using Android.Runtime;
namespace LannoTo.Social
{
    public class SocialUtils
    {
        #region Constants

        protected static string EXTRA_TEXT = "android.intent.extra.TEXT";

        #endregion

        #region Sharing Rules

        /// <summary>
        /// These are substring filter lists for Share; each entry is matched with Contains against
        /// lowercased package and activity names.
        /// </summary>
        protected static List<string> defaultSharingApps = new List<string>
        {
           "twit",
           "facebook"
        };

        protected static List<string> facebookSharingApps = new List<string>
        {
            "facebook"
        };

        protected static List<string> twitterSharingApps = new List<string>
        {
            "twit"
        };

        #endregion

        #region Methods

        /// <summary>
        /// Passes a null filter list, so this overload takes Share's untargeted branch and returns
        /// false.
        /// </summary>
        public static bool Share(Context context, string text, string imagePath)
        {
            return Share(context, null, text, imagePath);
        }

        public static bool Share(Context context, string text, Bitmap image)
        {
            // A null image skips the file write and shares text only; a failed write also yields
            // null and the same text-only share.
            string imagePath = image != null ? PathForBitmap(context, image) : null;

            return Share(context, null, text, imagePath);
        }

        /// <summary>
        /// Writes the bitmap as JPEG at quality 90 to a fixed image.jpeg in a folder named after
        /// the package under external storage android/data, replacing any earlier file. Returns
        /// that path only when Compress reports success; any exception is logged and null is
        /// returned.
        /// </summary>
        private static string PathForBitmap(Context context, Bitmap image)
        {
            FileStream stream = null;
            try
            {
                string path = System.IO.Path.Combine(Environment.ExternalStorageDirectory.AbsolutePath, "android", "data",
                                           context.PackageName);

                // CreateDirectory does nothing when the folder already exists, so repeated shares
                // reuse it.
                Directory.CreateDirectory(path);
                path = System.IO.Path.Combine(path, "image.jpeg");


                stream = new FileStream(path, FileMode.Create, FileAccess.Write);

                System.Console.WriteLine("Share image path:{0}", path);


                bool saved = image.Compress(Bitmap.CompressFormat.Jpeg, 90, stream);
                stream.Close();

                if (saved)
                {
                    return path;
                }
            }
            catch (Exception ex)
            {
               System.Console.WriteLine("Error saving image:{0}", ex.ToString());
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }

            return null;
        }

        public static bool ShareOnGPlus(Context context, string text, Bitmap image)
        {
            // A null image makes Compress throw inside PathForBitmap's try, which then returns
            // null, so the share goes out as plain text.
            string imagePath = SocialUtils.PathForBitmap(context, image);

            return SocialUtils.Share(context, new List<string> { "com.google.android.apps.plus" }, text, imagePath);
        }

        public static bool ShareOnFacebook(Context context, string text, Bitmap image)
        {
            string imagePath = SocialUtils.PathForBitmap(context, image);

            // Tries the exact package first; if no installed send target matched it, retries with
            // the looser substring list.
            bool value = SocialUtils.Share(context, new List<string> { "com.facebook.katana" }, text, imagePath);
            if (!value)
            {
                value = SocialUtils.Share(context, facebookSharingApps, text, imagePath);
            }

            return value;
        }

        public static bool ShareOnTwitter(Context context, string text, Bitmap image)
        {
            string imagePath = SocialUtils.PathForBitmap(context, image);

            // Uses the same two-step lookup as ShareOnFacebook, with the twitter substring list as
            // the fallback.
            bool value = SocialUtils.Share(context, new List<string> { "com.twitter.android" }, text, imagePath);
            if (!value)
            {
                value = SocialUtils.Share(context, twitterSharingApps, text, imagePath);
            }

            return value;
        }

        /// <summary>
        /// Any failure while building or starting the intent is swallowed and reported as false.
        /// The chooser is flagged NewTask because the Context need not be an Activity.
        /// </summary>
        public static bool ComposeEmail(Context context, string title, string text, string email)
        {
            try
            {
                Intent emailIntent = new Intent(Intent.ActionSend);
                emailIntent.SetType("text/html");
                emailIntent.PutExtra(Intent.ExtraEmail, new string[] { email });
                emailIntent.PutExtra(Intent.ExtraSubject, title);
                emailIntent.PutExtra(Intent.ExtraText, text);

                context.StartActivity(Intent.CreateChooser(emailIntent, "Send Email").SetFlags(ActivityFlags.NewTask));
                return true;
            }
            catch (Exception)
            {

            }

            return false;
        }

        /// <summary>
        /// With a filter list, returns true once a targeted intent or chooser is started, and false
        /// when no installed target matched. With null, starts an untargeted intent and returns
        /// false.
        /// </summary>
        public static bool Share(Context context, List<string> sharingApps, string text, string imagePath)
        {
            if (sharingApps != null)
            {
                List<Intent> targetedShareIntents = new List<Intent>();
                Intent share = new Intent(Intent.ActionSend);

                // The probe intent's MIME type decides which activities QueryIntentActivities
                // returns, so image and text shares can resolve to different targets.
                if (imagePath != null)
                {
                    share.SetType("image/jpeg");
                }
                else
                {
                    share.SetType("text/plain");
                }

                IList<ResolveInfo> resInfo = context.PackageManager.QueryIntentActivities(share, 0);

                if (resInfo != null && resInfo.Count > 0)
                {
                    foreach (ResolveInfo info in resInfo)
                    {
                        bool appFound = false;
                        foreach (string app in sharingApps)
                        {
                            // Each ResolveInfo is one activity, so a package with several matching
                            // send activities adds several intents, each restricted only by
                            // package.
                            if (info.ActivityInfo.PackageName.ToLower().Contains(app) ||
                                 info.ActivityInfo.Name.ToLower().Contains(app))
                            {
                                appFound = true;
                            }
                        }

                        if (appFound)
                        {

                            Intent targetedShareIntent = new Intent(Intent.ActionSend);

                            if (imagePath != null)
                            {

                                targetedShareIntent.SetType("image/jpeg");
                                // The image travels as a file Uri in ExtraStream, and the text is
                                // attached in both cases.
                                targetedShareIntent.PutExtra(Intent.ExtraStream, Android.Net.Uri.FromFile(new Java.IO.File(imagePath)));
                            }
                            else
                            {
                                targetedShareIntent.SetType("text/plain");
                            }

                            targetedShareIntent.PutExtra(SocialUtils.EXTRA_TEXT,text);
                            targetedShareIntent.SetPackage(info.ActivityInfo.PackageName);

                            targetedShareIntents.Add(targetedShareIntent);
                        }
                    }
                }

                // Example: one match is started directly; three matches make a chooser based on
                // the first, with the other two passed as ExtraInitialIntents.
                if (targetedShareIntents.Count == 1)
                {
                    Intent intent = targetedShareIntents[0];
                    intent.AddFlags(ActivityFlags.NewTask);
                    context.StartActivity(intent);
                    return true;
                }
                else if (targetedShareIntents.Count > 0)
                {

                    Intent chooserIntent = Intent.CreateChooser(targetedShareIntents[0], "Select app to share");
                    // The first intent is removed after becoming the chooser's base so it is not
                    // listed twice.
                    targetedShareIntents.RemoveAt(0);
                    if (targetedShareIntents.Count > 0)
                    {
                        Android.OS.IParcelable[] extraIntents = new Android.OS.IParcelable[targetedShareIntents.Count];

                        for (int i = 0; i < targetedShareIntents.Count; i++)
                        {
                            extraIntents[i] = targetedShareIntents[i];
                        }

                        chooserIntent.PutExtra(Intent.ExtraInitialIntents, extraIntents);
                    }

                    chooserIntent.AddFlags(ActivityFlags.NewTask);
                    chooserIntent.AddFlags(ActivityFlags.ClearWhenTaskReset);
                    context.StartActivity(chooserIntent);
                    return true;
                }

            }
            else
            {
                // No filtering or chooser happens here: the system resolves this send intent
                // itself.
                Intent share = new Intent(Intent.ActionSend);

                if (imagePath != null)
                {
                    share.SetType("image/jpeg");
                    share.PutExtra(Intent.ExtraStream, Android.Net.Uri.FromFile(new Java.IO.File(imagePath)));
                }
                else
                {
                    share.SetType("text/plain");
                }

                share.PutExtra(SocialUtils.EXTRA_TEXT, text);
                share.AddFlags(ActivityFlags.NewTask);
                share.AddFlags(ActivityFlags.ClearWhenTaskReset);
                context.StartActivity(share);
                return false;
            }

            return false;
        }

        #endregion
    }
}
