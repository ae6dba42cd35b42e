/*
 * Builds the registration checks from other validators by constructing them and discarding the
 * objects, so the first failing check's ValidationException propagates and the remaining checks
 * never run.
 */
using VELLATIA.LocalizedResources.Resources;
using VELLATIA.Models.CustomExceptions;

namespace VELLATIA.BL.Validators
{
    public class DriverRegisterValidator
    {
        public DriverRegisterValidator(string email, string password, string retypedPassword)
        {
            new EmailValidator(email);
            new PasswordValidator(password);
            new PasswordValidator(retypedPassword);
            // Both passwords have already passed PasswordValidator, so neither is null here.
            // Equals compares ordinally and is case-sensitive.
            if (!password.Equals(retypedPassword))
            {
                throw new ValidationException(AppResources.MessageBoxBothPasswordsMustMatch);
            }
        }
        public DriverRegisterValidator(string email, string firstname, string lastname, string adapterid)
        {
            new EmailValidator(email);
            new NameValidator(firstname);
            new NameValidator(lastname);
            new AdapterIdValidator(adapterid);
        }
    }
}
