/*
 * Holds the registration form fields bound from the view and submits them when the
 * ProcessRegistration command runs. Each setter ignores an ordinally equal value; otherwise it
 * stores the value and raises a notice for ProcessRegistration as well as for itself, so bindings
 * re-read the command. The command copies every field into a Registration object and hands it to
 * RegistrationService, passing this view model as the IServiceResponse callback. Success and
 * Failure have empty bodies, so the service's result is not reflected in this view model's state.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Rendator
{
	public class RegistrationViewModel : BaseViewModel, IServiceResponse
	{
		string firstName;
		string lastName;
		string title;
		string company;
		string phoneNumber;
		string email;
		string password;
		string confirmPassword;
		int communicationPreference;

		public RegistrationViewModel()
		{
		}


		public string FirstName
        {
			get { return firstName; }
			set
			{
                if (string.Equals(firstName, value, StringComparison.Ordinal))
                {
                    return;
                }
                firstName = value;
                // Notifying ProcessRegistration makes bound controls read the getter again, which
                // builds a fresh Command each time.
                OnPropertyChanged ( "ProcessRegistration");
                OnPropertyChanged("FirstName");
			}
		}

        public string LastName
        {
            get { return lastName; }
            set
            {
				if (string.Equals(lastName, value, StringComparison.Ordinal))
				{
					return;
				}
				lastName = value;
                OnPropertyChanged("ProcessRegistration");
				OnPropertyChanged("LastName");
            }
        }

        /// <summary>
        /// Here Title is an editable form field that overrides the base page title. Unlike the
        /// other fields, its setter does not notify ProcessRegistration.
        /// </summary>
        public override string Title
        {
            get { return title; }
            set
            {
				if (string.Equals(title, value, StringComparison.Ordinal))
				{
					return;
				}
				title = value;
				OnPropertyChanged("Title");
            }
        }

        public string Company
        {
            get { return company; }
            set
            {
				if (string.Equals(company, value, StringComparison.Ordinal))
				{
					return;
				}
				company = value;
                OnPropertyChanged("ProcessRegistration");
				OnPropertyChanged("Company");
            }
        }

        public string PhoneNumber
        {
            get { return phoneNumber; }
            set
            {
				if (string.Equals(phoneNumber, value, StringComparison.Ordinal))
				{
					return;
				}
				phoneNumber = value;
                OnPropertyChanged("ProcessRegistration");
				OnPropertyChanged("PhoneNumber");
            }
        }

        public string Email
        {
            get { return email; }
            set
            {
				if (string.Equals(email, value, StringComparison.Ordinal))
				{
					return;
				}
				email = value;
                OnPropertyChanged("ProcessRegistration");
				OnPropertyChanged("Email");
            }
        }

        public string Password
        {
            get { return password; }
            set
            {
				if (string.Equals(password, value, StringComparison.Ordinal))
				{
					return;
				}
				password = value;
                OnPropertyChanged("ProcessRegistration");
				OnPropertyChanged("Password");
            }
        }

        public string ConfirmPassword
        {
            get { return confirmPassword; }
            set
            {
				if (string.Equals(confirmPassword, value, StringComparison.Ordinal))
				{
					return;
				}
				confirmPassword = value;
                OnPropertyChanged("ProcessRegistration");
				OnPropertyChanged("ConfirmPassword");
            }
        }

        public int CommunicationPreference
        {
            get { return communicationPreference; }
            set
            {
                // A plain integer comparison is used here because this is the only non-string
                // field.
                if (communicationPreference == value)
                {
                    return;
                }
                communicationPreference = value;
                OnPropertyChanged("ProcessRegistration");
                OnPropertyChanged("CommunicationPreference");
            }
        }

        public ICommand ProcessRegistration
        {
			get
			{
				
				// The command has no CanExecute, so bound controls stay enabled whatever the field
				// values are.
				return new Command(() =>
				{
                    var isProcessFail = ValidateRegistrationProcess();

                    if (isProcessFail)
                    {
                        // The dialog title is the localized ERROR text followed by "..", and its
                        // body is the current Error property.
                        DialogUtils.instance().show(string.Format("{0}..", Resources.AppResources.ERROR),Error);
                    }

				});
			}
        }

        public void Success (BaseEntity entity)
        {

        }

        public void Failure (Error error)
        {

        }

        private bool ValidateRegistrationProcess()
        {
            // A new service instance is created for each submission.
            RegistrationService registrationService = new RegistrationService();

			// This snapshots the field values at the moment the command runs. Edits made later do
			// not affect this request.
			var data = new Registration
			{
				FirstName = FirstName,
				LastName = LastName,
                Title = Title,
                Company = Company,
                PhoneNumber = PhoneNumber,
                Email = Email,
                Password = Password,
                ConfirmPassword = ConfirmPassword,
                CommunicationPreference = CommunicationPreference               
			};
            // Passing this routes the service's outcome to the Success and Failure methods of this
            // class.
            registrationService.Registration(data, this);
            return false;
        }
	}
}
