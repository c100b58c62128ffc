using System;
using TorteMex.SUS.Utility;
using TorteMex.SUS.Utility.Encryption;
using TorteMex.SUS.Configuration;
using TorteMex.SUS.Radio;
using TorteMex.SUS.Interfaces;

using TorteMex.SUS.Display.Properties;
using System.Windows.Forms;

namespace TorteMex.SUS.Display
{
	/// <summary>
	/// Summary description for AuthenticationManager.
	/// </summary>
	public class AuthenticationManager
	{	
		/// <summary>
		/// Number of times the password dialog is offered before the radio is disconnected and the
		/// lock-out message shown.
		/// </summary>
		private const int MaxAttempts = 3;
		/// <summary>
		/// Key under which the saved credential is stored; leader radios on a leader platform use
		/// their own key so each kind keeps a separate password.
		/// </summary>
		private const string RadioIdentifier = "default";
		private const string LeaderRadioIdentifier = "leader";

		/// <summary>
		/// Created eagerly, which also subscribes to the radio manager's authentication requests
		/// before anyone asks for the instance.
		/// </summary>
		private static AuthenticationManager theManager = new AuthenticationManager();

		private PasswordEntryScreen passwordScreen;
		private CRijndaelEngine crypto;
		private ConfigurationManager configMgr;

		/// <summary>
		/// Returns an instance of this class.
		/// </summary>
		/// <returns>an instance of the AuthenticationManager class</returns>
		public static AuthenticationManager GetInstance()
		{
			return theManager;
		}

		/// <summary>
		/// Attempts to authenticate the specified radio. A radio is
		/// successfully authenticated, if it indicates that the username and
		/// password supplied are authentic (i.e. the username/ password pair
		/// are registered with the radio). If the radio is already authenticated
		/// this method will not attempt to authenticate. If the authentication
		/// fails, user is presented credential dialog until the authentication
		/// is successful or upto MAX_ATTMEPTS.
		/// </summary>
		/// <param name="radio">the radio to authenticate</param>
		/// <returns>returns true if the authentication is successful</returns>
		public bool Authenticate(SPRRadio radio)
		{
			Logger.Log(LogLevel.LOG_DETAILED, "Authenticating radio - connected " + radio.Connected);

			string radioIdentifier = RadioIdentifier;
			bool authenticated = false;
			bool authenticatedCancelled = false;
			
			if(PlatformDetector.IsLeaderRadioPlatform)
			{
				if(radio is SPRLeaderRadio)
				{
					radioIdentifier = LeaderRadioIdentifier;
				}
			}

			
			// This should never occur, but if it does, just exit.
			if (!radio.Connected)  
			{
				Logger.Log(LogLevel.LOG_ERROR, "Attempt to authenticate a disconnected radio");
			}
			else	// Ensure the radio is connected...we do not want to prompt for a password if it is not.
			{
				try
				{
					// Retrieve the radio crypto object from the cache, if it is there.
					// This way we only have to enter the password once.
					Credential cred = GetAndDecryptCredential(radioIdentifier);

					if (cred != null) 
					{
						authenticated = AuthenticateRadioUsingCredential(radio, cred);
					}

					// The dialog is shown only when the saved password was missing or rejected and
					// the radio is still connected.
					if(!authenticated && radio.Connected)
					{
						// Loop here until we're authenticated, or exceeded the max attempt count
						for (int i = 0; i < MaxAttempts; i++)
						{
							// Enter password either if username bad, or not found in cache
							if (cred == null)
							{
								// Created only on the first pass, so later passes reuse the same
								// credential and keep any username read from the cache.
								cred = new Credential();
							}
				
							bool savePw = true;

							// If the dialog is visble don't try to show again, just wait till it closes
							if(!passwordScreen.Visible)
							{
								// ShowDialog blocks until the user closes the dialog; if it is
								// already open from an earlier request, it is just brought forward
								// and its last result is read.
								passwordScreen.ShowDialog();
							}
							else
							{
								Logger.Log(LogLevel.LOG_NORMAL, "Password dialog is still active");
								passwordScreen.Activate();
							}

							if (passwordScreen.DialogResult == DialogResult.OK)
							{
								// Set the password
								cred.Password = passwordScreen.Password;

								// Find out if the user wants the pw saved.
								savePw = passwordScreen.SavePassword;
							}
							else	// Cancel pressed 
							{
								authenticated = false;
								authenticatedCancelled = true;     
								// Cancelling disconnects the radio and skips the failure message
								// below, because the user chose to stop.
								radio.Disconnect();
								break;
							}
					
							// Attempt to authenticate again
							authenticated = AuthenticateRadioUsingCredential(radio, cred);

							if (authenticated)
							{
								if (savePw)
								{
									// The credential is encrypted in place here, so cred no longer
									// holds the clear password after this call.
									SaveCredential(radioIdentifier, cred);
								}

								// exit the loop if authentication succeeds
								break;
							}
							else if (!radio.Connected)
							{
								// Authentication failed as the radio got disconnected
								// break out of loop.
								break;
							}
					
						} //end for
					}
				
					// Reached after a cancel too; the flag keeps that case from being reported as
					// a lock-out.
					if(!authenticatedCancelled)
					{
						// Determine if we exited the loop as the radio was disconnected or failed to authenticate.
						if (!radio.Connected)
						{
							Logger.Log(LogLevel.LOG_ERROR, Resources.RadioDisconnectedErrorMessage);
						}
						else if (!authenticated)
						{
							Logger.Log(LogLevel.LOG_NORMAL, "Authenticate: failed due to maximum attempt.");
							radio.Disconnect();
							ErrorHandler.ShowMessage(Resources.LockOutMessage);
						}
					}
				}
				catch(RadioException)
				{
					Logger.Log(LogLevel.LOG_NORMAL, "Authenticate: stopped due to radio exception.");

					// Only a radio still connected is disconnected and reported; a lost connection
					// needs no second message.
					if(radio.Connected)
					{
						radio.Disconnect();
						ErrorHandler.ShowMessage(Resources.AuthenticationRadioFailure);
					}
				}
			} // if connected

			return authenticated;
		}

		// Prevent construction of Authenticator instances using new operator
		private AuthenticationManager() 
		{
			configMgr = ConfigurationManager.GetInstance();

			crypto = new CRijndaelEngine();
			passwordScreen = new PasswordEntryScreen();
			passwordScreen.Text = Resources.RadioPasswordDialogTitle;

			RadioManager radioMgr = RadioManager.GetInstance();
			// Subscribes for the life of the process; the singleton is never unsubscribed.
			radioMgr.AuthenticationRequest += new EventHandler<AuthenticationRequestEventArgs>(AuthenticateRequestEventHandler);
		}

		/// <summary>
		/// Clears the saved credential associated with the specified
		/// radio identifier.
		/// </summary>
		/// <param name="key">the radio identifier (i.e. name)</param>
		private void ClearCredential(string key)
		{
			configMgr.ClearCredential(key);
		}

		/// <summary>
		/// This handler is executed when the radio needs to be authenticated.
		/// </summary>
		/// <param name="sender">the radio that needs to be authenticated</param>
		/// <param name="e">this event argument contains the radio to be authenticated</param>
		private void AuthenticateRequestEventHandler(object sender,
			AuthenticationRequestEventArgs e)
		{
			// Under Mono a closed dialog has no window handle left (it cannot be invoked on), so a request
			// after the dialog was shown once is handled as before the first showing.
			if(passwordScreen.InvokeRequired && passwordScreen.IsHandleCreated)
			{				
				// Reinvoke authenticate request on passsword screen thread.
				passwordScreen.Invoke(new EventHandler<AuthenticationRequestEventArgs>(this.AuthenticateRequestEventHandler), new object[] {sender , e});
			}
			else
			{
				Authenticate(e.Radio);
			}
		}

		/// <summary>
		/// Encrypts the specified password string using a PasswordCrypto
		/// object.
		/// </summary>
		/// <param name="password">the password to be encrypted</param>
		/// <returns></returns>
		private string EncryptPassword(string password)
		{
			return crypto.Encrypt(password);
		}
	
		/// <summary>
		/// Decrypts the specified password string using a PasswordCrypto
		/// object.
		/// </summary>
		/// <param name="encryptedPass">the encrypted password to be decrypted</param>
		/// <returns></returns>
		private string DecryptPassword(string encryptedPass)
		{
			return crypto.Decrypt(encryptedPass);
		}
	
		/// <summary>
		/// Persists the specified radio identifier and credential pair
		/// to disk, encrypting the password.
		/// </summary>
		/// <param name="key">the radio identifier</param>
		/// <param name="cred">the corresponding credential for radio</param>
		private void SaveCredential(string key, Credential cred)
		{
			// Encrypt password before persisting to disk since it is stored as a cleartext string in an XML node.
			string encryptedPass = EncryptPassword(cred.Password);
			cred.Password = encryptedPass;

			configMgr.SaveCredential(key, cred);
		}
	
		/// <summary>
		/// Returns a password object with password decrypted for the specified
		/// radio identifier, null if no such pair is saved to disk.
		/// </summary>
		/// <param name="key">the radio identifier</param>
		/// <returns>a new Credential object, with user and decrypted password, null, if key not found</returns>
		private Credential GetAndDecryptCredential(string key)
		{
			Credential tempCred = null;
			if (configMgr.HasKey(key))
			{
				// Retrieve persisted password and decrypt
				Credential cred = configMgr.GetCredential(key);
	
				// Create a cleartext (not encrypted) version of the password
				tempCred = new Credential(cred.Username, cred.Password, cred.HashType);
				// A stored value that cannot be decrypted is treated as no saved credential, so
				// the user is prompted instead.
				try
				{
					string clearTextPass = DecryptPassword(tempCred.Password);
					tempCred.Password = clearTextPass;
				}
				catch (Exception)
				{
					// Password was not encrypted before being stored in cache.
					// Discard the invalid un-encrypted password.
					tempCred = null;			
				}
			}

			return tempCred;
		}
	
		/// <summary>
		/// Attempts to authenticate the specified radio using the username and password
		/// found in the Credential object.
		/// </summary>
		/// <param name="radio">the radio to authenticate</param>
		/// <param name="cred">object containing the username and password to try to connect with</param>
		/// <returns>indicates if the radio was authenticated or not with this password</returns>
		private bool AuthenticateRadioUsingCredential(SPRRadio radio, Credential cred)
		{
			bool authenticatedFlag = false;
			if (radio != null && radio.Connected)
			{
				// The outcome is read back from radio.Authenticated rather than from a return
				// value.
				radio.Authenticate(cred.Username, cred.Password);
				authenticatedFlag = radio.Authenticated;
			}
			return authenticatedFlag;
		}

	}
}
