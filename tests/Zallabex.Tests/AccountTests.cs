/*
 * Drives the app through a shared fixture with text commands (tap, type, button, back, camera,
 * gallery). Each command returns a screen dump, and the tests check that dump and also the backend
 * state the fixture's Server exposes: event status, accounts, answers, payments, mail outbox and
 * media. The tests that log in wrap their steps in try/finally and call app.LogOut in the finally
 * block, so a failed assert does not leave the shared app signed in for the next test of the "app"
 * collection. The registration test seeds poll questions 91 and 92 and deletes them in the same
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using ZallabexServer;

namespace Zallabex.Tests
{
    /// <summary>
    /// Account jobs: login (J4), forgot password (J5), registration (J7), payment (J8), profile and
    /// logout (J14), profile edit (J15), profile photo (J16) and the QR badge (J17).
    /// </summary>
    [Collection("app")]
    public class AccountTests
    {
        /// <summary>
        /// Seed accounts used across the tests, with passwords diego123 and elena123. The asserts
        /// below show Diego as user 104 and Elena as user 105.
        /// </summary>
        const string Diego = "diego.soto@example.com", Elena = "elena.vega@example.com";

        /// <summary>
        /// Every test here drives this same fixture through the "app" collection. State one test
        /// leaves behind, such as an event status, a payment or a profile field, is still there in
        /// later tests.
        /// </summary>
        readonly AppFixture app;

        public AccountTests(AppFixture app)
        {
            this.app = app;
        }

        /// <summary>
        /// Opens the named event first and then logs in. Returns the screen dump that follows the
        /// login, which callers search for the activity the account's status leads to.
        /// </summary>
        string LogInTo(string eventName, string email, string password)
        {
            app.OpenEvent(eventName);
            return app.LogIn(email, password);
        }

        /// <summary>
        /// Taps the menu button and finds the row whose text matches entry in that dump with
        /// AppFixture.Row. It then taps that row of listViewPopUp and returns the screen that
        /// follows.
        /// </summary>
        string SideMenu(string entry)
        {
            return app.Run("tap listViewPopUp " + AppFixture.Row(app.Run("tap menuButton"), entry));
        }

        /// <summary>
        /// Walks each kind of login result in turn: malformed credentials, a deactivated account, a
        /// wrong password, and then the screen each account's status in an event opens.
        /// </summary>
        [Fact]
        public void LoginOpensTheScreenOfTheEventStatusOrSaysWhyNot()
        {
            try
            {
                Assert.Contains("toast: Error desconocido.", LogInTo(AppFixture.MainEvent, "x", "y"));
                Assert.Contains("toast: Usuario desactivado.", LogInTo(AppFixture.MainEvent, "fernando.luna@example.com", "fernando123"));
                Assert.Contains("toast: Usuario o contraseña incorrectos.", LogInTo(AppFixture.MainEvent, Elena, "mala"));

                // Diego's login to the main event opens the payment form rather than the menu. The
                // logout that follows clears the session before the next login to another event.
                string screen = LogInTo(AppFixture.MainEvent, Diego, "diego123");
                Assert.Contains("activity: PaymentFormActivity", screen);
                app.LogOut();

                // Elena already has an account, so the second event's registration form asks for
                // the company but shows no password question.
                screen = LogInTo(AppFixture.SecondEvent, Elena, "elena123");
                Assert.Contains("activity: RegisterActivity", screen);
                Assert.Contains("Empresa que representa", screen);
                Assert.DoesNotContain("Contraseña", screen);
                // Leaves the registration form before logging out.
                app.Run("back");
                app.LogOut();

                // Diego is confirmed in the second event, so login opens his profile with the name
                // in capitals, and going back from it lands on the main menu.
                screen = LogInTo(AppFixture.SecondEvent, Diego, "diego123");
                Assert.Contains("activity: ProfileActivity", screen);
                Assert.Contains("tvNamePerfil (TextView): DIEGO SOTO", screen);
                Assert.Contains("activity: MainMenuViewActivity", app.Run("back"));
            }
            finally
            {
                app.LogOut();
            }
        }

        [Fact]
        public void ForgotPasswordAsksForAValidEmailAndMailsTheAccount()
        {
            app.OpenEvent();
            // Picks the "Login" row from whatever menu the freshly opened event shows.
            app.Run("tap menuListView " + AppFixture.Row(app.Phone.Screen(), "Login"));
            Assert.Contains("Ingrese su email y presione el botón para recuperar su contraseña nuevamente", app.Run("tap btnForgotPassword"));
            app.Run("button Aceptar");
            // An address without a domain suffix is refused before anything is sent.
            app.Run("type etUsuario diego.soto@example");
            Assert.Contains("dialog: Ingrese un email válido", app.Run("tap btnForgotPassword"));
            app.Run("button Aceptar");
            // Counts Diego's mails before the valid request, so the check below finds exactly one
            // new mail even when earlier tests have already mailed him.
            int mails = app.Server.Outbox.Count(m => m.To == Diego);
            app.Run("type etUsuario " + Diego);
            Assert.Contains("dialog: Se ha enviado email de recuperación exitosamente.", app.Run("tap btnForgotPassword"));
            Mail mail = app.Server.Outbox.Last(m => m.To == Diego);
            Assert.Equal(mails + 1, app.Server.Outbox.Count(m => m.To == Diego));
            Assert.Equal("Recuperación de contraseña", mail.Subject);
        }

        [Fact]
        public void NewAttendeeRegistersWithPersonalDataAndQuestionnaire()
        {
            // No account uses this email, so any password leads to the registration form, and that
            // form includes the password question (#7).
            const string email = "lidia.ramos@example.com";
            try
            {
                string screen = LogInTo(AppFixture.SecondEvent, email, "cualquiera");
                Assert.Contains("activity: RegisterActivity", screen);
                Assert.Contains("questionTextView#7 (TextView): Contraseña", screen);

                // A two-letter first name is refused.
                app.Run("type questionEditText Li");
                Assert.Contains("\"Registro\" Ingrese un nombre por favor", app.Run("tap registerButton"));
                app.Run("button Ok");
                string[] fields = { "Lidia", "Ramos", "Oaxaca", "Mezcales del Sur", "Gerente", email };
                for (int i = 0; i < fields.Length; i++)
                {
                    app.Run("type questionEditText" + (i == 0 ? "" : "#" + (i + 1)) + " " + fields[i]);
                }
                app.Run("type questionEditText#7 clave1");
                // The mismatch dialog appears as soon as the confirmation is typed, not when the
                // form is sent.
                Assert.Contains("\"Registro\" La contraseña no coincide", app.Run("type questionConfirmEditText clave2"));
                // After Ok the confirmation field is empty. The appended "\n" lets "(EditText):
                // \n" match even when that field is the last line of the dump.
                Assert.Contains("questionConfirmEditText (EditText): \n", app.Run("button Ok") + "\n");
                // The password that was never confirmed is not taken.
                Assert.Contains("\"Registro\" Ingrese una contraseña por favor", app.Run("tap registerButton"));
                app.Run("button Ok");
                app.Run("type questionConfirmEditText clave1");
                // The phone goes in field #8. The send still fails because the company question
                // (#9) has no answer yet.
                app.Run("type questionEditText#8 9511234567");
                Assert.Contains("Faltó responder pregunta Empresa que representa", app.Run("tap registerButton"));
                app.Run("button Ok");
                app.Run("type questionEditText#9 Mezcales del Sur");

                screen = app.Run("tap registerButton");
                Assert.Contains("txtTitle (TextView): Registro finalizado", screen);
                // The new account ends confirmed (status 1) in event 2. Its company answer is
                // stored against question 15.
                Assert.Equal(1, app.Server.EventStatus(email, 2));
                Attendee account = app.Server.AccountOf(email);
                Assert.Equal("Lidia", account.FirstName);
                Assert.Equal("Mezcales del Sur", account.Company);
                Assert.Contains(app.Server.Answers, a => a.UserId == account.Id && a.QuestionId == 15 && a.Answer == "Mezcales del Sur");
            }
            finally
            {
                app.LogOut();
            }
        }

        /// <summary>
        /// Covers a registered account: every question kind is answered, then the account pays with
        /// PayPal, and the asserts check each stored answer and the final confirmed status.
        /// </summary>
        [Fact]
        public void RegisteredAccountAnswersEveryQuestionKindThenPays()
        {
            // Poll 1 gets a star and a multiple-selection question for this test.
            var stars = new Dictionary<string, string> { ["id"] = "91", ["poll_id"] = "1", ["kind_id"] = "1", ["question"] = "Interés en el programa", ["event_id"] = "1" };
            // Options are separated by "--", so this question offers IA, Logística and Finanzas.
            // Kind 1 above is answered with stars and kind 2 here with several choices.
            var topics = new Dictionary<string, string> { ["id"] = "92", ["poll_id"] = "1", ["kind_id"] = "2", ["question"] = "Temas de interés", ["options"] = "IA--Logística--Finanzas", ["event_id"] = "1" };
            app.Server.Upsert("poll_question", stars);
            app.Server.Upsert("poll_question", topics);
            try
            {
                // Elena is registered in the main event but not paid, so login opens the
                // registration form, again without a password question.
                string screen = LogInTo(AppFixture.MainEvent, Elena, "elena123");
                Assert.Contains("activity: RegisterActivity", screen);
                Assert.DoesNotContain("Contraseña", screen);

                app.Run("type questionEditText Por un colega");
                // The first option question opens a single-choice list, and tapping row 1 picks
                // Logística.
                Assert.Contains("activity: MultipleOptionListActivity", app.Run("tap questionButton"));
                screen = app.Run("tap Listview 1");
                Assert.Contains("questionTextViewAnswer (TextView): Logística >", screen);
                // A ticked checkbox is stored as "Yes", and tapping star4 later stores "4".
                app.Run("check questionCheckBox");
                app.Run("type questionEditText#2 " + Elena);
                app.Run("type questionConfirmEditText " + Elena);
                app.Run("tap star4");
                // A logged-in attendee skips the form checks, but an unanswered last question still stops the send.
                screen = app.Run("tap registerButton");
                Assert.Contains("\"Registro\" falto responder Temas de interés", screen);
                Assert.Contains("activity: RegisterActivity", app.Run("button Ok"));
                Assert.Contains("activity: MultipleSelectionActivity", app.Run("tap questionButton#2"));
                // Rows 0 and 2 pick IA and Finanzas, which are stored together as the JSON array
                // ["IA","Finanzas"].
                app.Run("tap Listview 0");
                app.Run("tap Listview 2");
                screen = app.Run("tap continuarBtn");
                // Once the selections are made, the button shows "Cambiar >" instead of an answer.
                Assert.Contains("questionTextViewAnswer#2 (TextView): Cambiar >", screen);
                Assert.Contains("questionCheckBox (CheckBox): [x]", screen);

                // With every question answered the form goes on to payment, and the account stays
                // registered but unpaid (status -1).
                screen = app.Run("tap registerButton");
                Assert.Contains("activity: PaymentFormActivity", screen);
                Assert.Equal(-1, app.Server.EventStatus(Elena, 1));
                // Answers are keyed by question id. A second answer to the same question would
                // make ToDictionary throw, and a null QuestionId would throw on .Value, so either
                // one fails the test.
                var answers = app.Server.Answers.Where(a => a.UserId == 105 && a.EventId == 1).ToDictionary(a => a.QuestionId.Value, a => a.Answer);
                Assert.Equal("Por un colega", answers[1]);
                Assert.Equal("Logística", answers[2]);
                Assert.Equal("Yes", answers[3]);
                Assert.Equal(Elena, answers[4]);
                Assert.Equal("4", answers[91]);
                Assert.Equal("[\"IA\",\"Finanzas\"]", answers[92]);

                // The billing stand-in approves this one payment, so the PayPal result completes it.
                app.Run("tap list " + AppFixture.Row(app.Run("tap paymentMethodButton"), "PayPal"));
                // Must run before finishButton, because it sets up approval of the next payment
                // under validation code PAY-105.
                Com.Paypal.Android.Sdk.Payments.PaymentActivity.ApproveNextPaymentForTest("PAY-105");
                Assert.Contains("txtTitle (TextView): Registro finalizado", app.Run("tap finishButton"));
                Assert.Equal(1, app.Server.EventStatus(Elena, 1));
                // No promotion code was entered, so the recorded total is the full price of 1500.
                Assert.Contains(app.Server.Payments, p => p.UserId == 105 && p.ValidationCode == "PAY-105" && p.Paid && p.Total == 1500m);
            }
            finally
            {
                // Removes the two seeded questions even after a failure, so the next test sees
                // poll 1 without them.
                app.Server.Delete("poll_question", "91");
                app.Server.Delete("poll_question", "92");
                app.LogOut();
            }
        }

        /// <summary>
        /// Covers promotion codes and the three payment methods. Diego stays unpaid (-1) until the
        /// approved card charge at the end confirms him.
        /// </summary>
        [Fact]
        public void PaymentTakesPromoCodesAndEachKindOfMethod()
        {
            try
            {
                string screen = LogInTo(AppFixture.MainEvent, Diego, "diego123");
                Assert.Contains("eventNameText (TextView): Cumbre de Innovación Zallabex", screen);
                Assert.Contains("priceText (TextView): $ 1500", screen);
                // A refused code raises its dialog as soon as it is typed.
                Assert.Contains("\"Registro\" Código de promoción inválido", app.Run("type promotionalCodeText NOVALE"));
                app.Run("button Ok");
                // After a refused code the form still pays, at the full price; a cleared code takes its discount with it.
                app.Run("tap list " + AppFixture.Row(app.Run("tap paymentMethodButton"), "PayPal"));
                // Unapproved PayPal reports the full 1500 as not paid.
                Assert.Contains("paypal: 1500 MXN \"Cumbre de Innovación Zallabex\" not paid", app.Run("tap finishButton"));
                // Both valid codes bring 1500 down to 1200. Typing an empty code restores 1500.
                Assert.Contains("totalText (TextView): $ 1200", app.Run("type promotionalCodeText ZALLA20"));
                Assert.Contains("totalText (TextView): $ 1500", app.Run("type promotionalCodeText"));
                Assert.Contains("totalText (TextView): $ 1200", app.Run("type promotionalCodeText MENOS300"));

                screen = app.Run("tap paymentMethodButton");
                Assert.Contains("activity: PaymentOptionsListActivity", screen);
                screen = app.Run("tap list " + AppFixture.Row(screen, "PayPal"));
                Assert.Contains("paymentAnswerText (TextView): PayPal >", screen);
                Assert.Contains("paypal: 1200 MXN \"Cumbre de Innovación Zallabex\" not paid", app.Run("tap finishButton"));
                // An unpaid PayPal result leaves Diego's status at -1.
                Assert.Equal(-1, app.Server.EventStatus(Diego, 1));

                // Bank deposit (method 3) shows no card fields. Finishing gives a pre-registration
                // and records an unpaid 1200 payment that keeps the code's discount. It also mails
                // payment instructions, while the status stays -1.
                screen = app.Run("tap list " + AppFixture.Row(app.Run("tap paymentMethodButton"), "Depósito bancario"));
                Assert.DoesNotContain("cardNumberAnswerText", screen);
                Assert.Contains("txtTitle (TextView): Pre-registro finalizado", app.Run("tap finishButton"));
                Assert.Contains(app.Server.Payments, p => p.UserId == 104 && p.MethodId == 3 && !p.Paid && p.Total == 1200m);
                Assert.Equal(-1, app.Server.EventStatus(Diego, 1));
                Assert.StartsWith("Instrucciones de pago", app.Server.Outbox.Last(m => m.To == Diego).Subject);

                // Logs in again after the deposit flow ends. No code is entered this time, so the
                // card charge below is for 1500.
                LogInTo(AppFixture.MainEvent, Diego, "diego123");
                screen = app.Run("tap list " + AppFixture.Row(app.Run("tap paymentMethodButton"), "Tarjeta"));
                Assert.Contains("cardNumberAnswerText (EditText)", screen);
                // Each bad field gets its own dialog in turn: a four-digit number, a two-digit
                // CVV, then an expiry without a slash.
                app.Run("type cardNumberAnswerText 4111");
                Assert.Contains("dialog: Verifica el número de tarjeta", app.Run("tap finishButton"));
                app.Run("button Ok");
                app.Run("type cardNumberAnswerText 4111111111111111");
                app.Run("type cardNameAnswerText Diego Soto");
                app.Run("type cvvAnswerText 12");
                Assert.Contains("dialog: Verifica tu CVV", app.Run("tap finishButton"));
                app.Run("button Ok");
                app.Run("type cvvAnswerText 123");
                app.Run("type expirationAnswerText 1230");
                Assert.Contains("dialog: Verifica la fecha de expiración", app.Run("tap finishButton"));
                app.Run("button Ok");
                app.Run("type expirationAnswerText 12/30");
                // With every field valid but no approval set up, the charge is rejected and the
                // status does not change.
                Assert.Contains("content (TextView): Tarjeta rechazada.", app.Run("tap finishButton"));
                Assert.Equal(-1, app.Server.EventStatus(Diego, 1));

                // The card billing stand-in approves this one charge.
                LogInTo(AppFixture.MainEvent, Diego, "diego123");
                app.Run("tap list " + AppFixture.Row(app.Run("tap paymentMethodButton"), "Tarjeta"));
                app.Run("type cardNumberAnswerText 4111111111111234");
                app.Run("type cardNameAnswerText Diego Soto");
                app.Run("type cvvAnswerText 123");
                app.Run("type expirationAnswerText 12/30");
                // Must run just before finishButton, so the approval applies to this charge.
                app.Server.ApproveNextCardChargeForTest();
                Assert.Contains("txtTitle (TextView): Registro finalizado", app.Run("tap finishButton"));
                Assert.Equal(1, app.Server.EventStatus(Diego, 1));
                // Card payments are method 2 and keep only the last four digits, here 1234.
                Assert.Contains(app.Server.Payments, p => p.UserId == 104 && p.MethodId == 2 && p.Paid && p.CardLastFour == "1234" && p.Total == 1500m);
            }
            finally
            {
                app.LogOut();
            }
        }

        [Fact]
        public void ProfileNeedsAPaidSessionAndLogsOut()
        {
            app.OpenEvent(AppFixture.SecondEvent);
            // Without a session, the Perfil entry leads to the login screen.
            Assert.Contains("activity: LoginActivity", SideMenu("Perfil"));
            try
            {
                app.Run("type etUsuario " + Diego);
                app.Run("type etContraseña diego123");
                Assert.Contains("activity: ProfileActivity", app.Run("tap btnIniciarSesion"));
                app.Run("back");
                // A stored user without a last name still gets the whole profile and its logout.
                SUser user = new ProfileViewModel().getCurrentUser();
                user.last_name = null;
                IXSQLDataAccess.sharedInstance().updateObject(user);
                string screen = SideMenu("Perfil");
                Assert.Contains("tvMailText (TextView): " + Diego, screen);
                // Logout returns to login. Perfil then leads to login again, which confirms the
                // session ended.
                Assert.Contains("activity: LoginActivity", app.Run("tap btnLogOut"));
                Assert.Contains("Login", app.Run("back"));
                Assert.Contains("activity: LoginActivity", SideMenu("Perfil"));
            }
            finally
            {
                app.LogOut();
            }
        }

        [Fact]
        public void EditedProfileIsSavedAndShown()
        {
            try
            {
                LogInTo(AppFixture.SecondEvent, Diego, "diego123");
                // btnpicture switches the profile to its edit fields, and btnSave stores them on
                // the server and shows them.
                app.Run("tap btnpicture");
                app.Run("type etPositionText Director de flota");
                app.Run("type etPhoneText 6629998877");
                string screen = app.Run("tap btnSave");
                Assert.Contains("toast: Perfil actualizado", screen);
                Assert.Contains("tvPositionText (TextView): Director de flota", screen);
                Assert.Contains("tvPhoneText (TextView): 6629998877", screen);
                Attendee account = app.Server.AccountOf(Diego);
                Assert.Equal("Director de flota", account.Position);
                Assert.Equal("6629998877", account.MobileNumber);

                // A three-letter first name is saved too; then the name is put back.
                app.Run("tap btnpicture");
                app.Run("type etNamePerfil Eva");
                Assert.Contains("tvNamePerfil (TextView): EVA SOTO", app.Run("tap btnSave"));
                Assert.Equal("Eva", app.Server.AccountOf(Diego).FirstName);
                app.Run("tap btnpicture");
                app.Run("type etNamePerfil Diego");
                app.Run("tap btnSave");
            }
            finally
            {
                app.LogOut();
            }
        }

        [Fact]
        public void ProfilePhotoComesFromCameraOrGallery()
        {
            // A unique temp file name, so runs do not clash. The file is deleted in the finally
            // block.
            string png = Path.Combine(Path.GetTempPath(), "zallabex-photo-" + Guid.NewGuid().ToString("N") + ".png");
            File.WriteAllBytes(png, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAgAAAAICAIAAABLbSncAAAAEklEQVR4nGP4z8CAFWEXHbQSACj/P8Fu7N9hAAAAAElFTkSuQmCC"));
            try
            {
                LogInTo(AppFixture.SecondEvent, Diego, "diego123");
                app.Run("tap btnpicture");
                app.Run("tap btnsavepicture");
                // After btnpicture, btnsavepicture opens the photo options: option 0 waits for the
                // camera and option 1 waits for the gallery.
                Assert.Contains("camera: waiting", app.Run("tap profilePhotoOptions 0"));
                string screen = app.Run("camera " + png);
                string camera = app.Server.AccountOf(Diego).ImageName;
                // The shown image is the server's BaseUrl plus "media/" plus the account's new
                // image name, and the backend holds that media.
                Assert.Contains("profileEditImage (ImageViewAsync): " + app.Server.BaseUrl + "media/" + camera, screen);
                Assert.NotNull(app.Server.Media(camera));

                app.Run("tap btnsavepicture");
                Assert.Contains("gallery: waiting", app.Run("tap profilePhotoOptions 1"));
                Assert.Contains("toast: Imagen actualizada", app.Run("gallery " + png));
                string gallery = app.Server.AccountOf(Diego).ImageName;
                // Each upload gets a new name, so the gallery photo replaces the camera one
                // instead of overwriting it.
                Assert.NotEqual(camera, gallery);
                Assert.NotNull(app.Server.Media(gallery));
                Assert.Contains("profileImage (ImageViewAsync): " + app.Server.BaseUrl + "media/" + gallery, app.Run("back"));
            }
            finally
            {
                File.Delete(png);
                app.LogOut();
            }
        }

        [Fact]
        public void QrBadgeShowsTheLoggedInUser()
        {
            try
            {
                LogInTo(AppFixture.SecondEvent, Diego, "diego123");
                // The QR badge renders as a 600x600 bitmap.
                Assert.Contains("qrCode (ImageView): bitmap 600x600", app.Run("tap qrButton"));
                SUser user = new ProfileViewModel().getCurrentUser();
                // The locally stored user must be id 104, Diego Soto. This relies on the profile
                // edit test having put the first name back.
                Assert.Equal("104|Diego Soto", user.id + "|" + user.first_name + " " + user.last_name);
            }
            finally
            {
                app.LogOut();
            }
        }
    }
}
