/*
 * Backs the publish dialog. It holds the entered title, description, tags, credentials and file
 * name, enables its command only when every field except the tags is filled, and on execution
 * builds a PublishToWebCommand from them. The command's PublishCompleted is forwarded as
 * PublishToWebCompleted, so listeners learn when the background publish has finished, whatever its
 * outcome.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Depiction.API.ValueObject;
using Depiction.ViewModel.Commands;

namespace Depiction.ViewModel
{
    public class PublishToWebViewModel : ViewModelBase
    {
        RelayCommand publishToWebCommand;
        public ICommand PublishToWebCommand
        {
            get
            {
                // Created on first access and reused afterwards. WPF re-evaluates CanPublishToWeb
                // whenever CommandManager suggests a requery.
                return publishToWebCommand ??
                       (publishToWebCommand =
                        new RelayCommand(param => PublishToWeb(), param => CanPublishToWeb()));
            }
        }

        private bool CanPublishToWeb()
        {
            // Tags are optional; a null or empty value in any of the other five fields disables
            // publishing.
            return !string.IsNullOrEmpty(Title) && !string.IsNullOrEmpty(Description) && !string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Password) && !string.IsNullOrEmpty(Filename);
        }

        private void PublishToWeb()
        {
            // Example: "flood, river" splits on comma and space into "flood", "" and "river"; the
            // empty entry is skipped, giving the tags flood and river.
            var tagArray = Tags == null ? new string[0] : Tags.Split(',',' ');
            var cleanedUpTags = new List<string>();
            foreach (var tag in tagArray)
            {
                if(!string.IsNullOrEmpty(tag.Trim()))
                {
                    cleanedUpTags.Add(tag);
                }
            }

            var publishToWebCommand = new PublishToWebCommand
                                          {
                                              Title = this.Title,
                                              Description = this.Description,
                                              Tags = cleanedUpTags.ToArray(),
                                              Username = this.Username,
                                              Password = this.Password,
                                              Filename = this.Filename
                                          };
            // Subscribed before execution so the end of the background work is not missed; a new
            // command object is built for each publish.
            publishToWebCommand.PublishCompleted += RaisePublishToWebCompleted;
            publishToWebCommand.ExecuteCommand();
        }

        #region Data

        string title;
        public string Title
        {
            get { return title; }
            set
            {
                // An unchanged value raises no PropertyChanged; the other setters in this region
                // follow the same pattern.
                if (value == title)
                {
                    return;
                }

                title = value;
                
                base.OnPropertyChanged("Title");
            }
        }

        string description;
        public string Description
        {
            get { return description; }
            set
            {
                if (value == description)
                {
                    return;
                }

                description = value;

                base.OnPropertyChanged("Description");
            }
        }

        string tags;
        public string Tags
        {
            get { return tags; }
            set
            {
                if (value == tags)
                {
                    return;
                }

                tags = value;

                base.OnPropertyChanged("Tags");
            }
        }

        string username;
        public string Username
        {
            get { return username; }
            set
            {
                if (value == username)
                {
                    return;
                }

                username = value;

                base.OnPropertyChanged("Username");
            }
        }

        string filename;
        public string Filename
        {
            get { return filename; }
            set
            {
                if (value == filename)
                {
                    return;
                }

                filename = value;

                base.OnPropertyChanged("Filename");
            }
        }

        string password;
        public string Password
        {
            get { return password; }
            set
            {
                if (value == password)
                {
                    return;
                }

                password = value;

                base.OnPropertyChanged("Password");
            }
        }
        #endregion

        public event EventHandler PublishToWebCompleted;

        private void RaisePublishToWebCompleted()
        {
            var handler = PublishToWebCompleted;
            if (handler != null)
            {
                // The event arguments are passed as null, so handlers must not read them.
                handler(this, null);
            }
        }
    }
}
