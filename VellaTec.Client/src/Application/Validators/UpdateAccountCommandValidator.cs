/*
 * Checks the fields of an account update. Username is required; Username and the Twitter, Facebook
 * and Instagram fields must each match a pattern. Each pattern rule is skipped when its field is
 * null or empty.
 */
using FluentValidation;
using VellaTec.Client.Application.Model;

namespace VellaTec.Client.Application.Validators
{
    public class UpdateAccountCommandValidator : AbstractValidator<UpdateAccountCommand>
    {
        public UpdateAccountCommandValidator()
        {
            RuleFor(command => command.Username)
                .NotEmpty()
                .WithErrorCode(ErrorCode.ACCOUNT_USERNAME_REQUIRED.ToString());

            // Runs only for a non-empty Username, so a missing name reports just
            // ACCOUNT_USERNAME_REQUIRED. The pattern allows an optional leading @ and then 1 to 15
            // word characters, for example "@walker_1".
            RuleFor(command => command.Username)
                .Matches(@"^@?(\w){1,15}$")
                .When(command => !string.IsNullOrEmpty(command.Username), ApplyConditionTo.AllValidators)
                .WithErrorCode(ErrorCode.ACCOUNT_USERNAME_INVALID.ToString());

            RuleFor(command => command.Twitter)
                .Matches(@"^@?(\w){1,15}$")
                .When(command => !string.IsNullOrEmpty(command.Twitter), ApplyConditionTo.AllValidators)
                .WithErrorCode(ErrorCode.ACCOUNT_TWITTER_INVALID.ToString());

            // Anchored only at the end, so any value ending in one or more characters of the
            // bracketed class, optionally followed by a slash, passes whatever precedes them.
            RuleFor(command => command.Facebook)
                .Matches(@"([A-z0-9\.]+)\/?$")
                .When(command => !string.IsNullOrEmpty(command.Facebook), ApplyConditionTo.AllValidators)
                .WithErrorCode(ErrorCode.ACCOUNT_FACEBOOK_INVALID.ToString());

            // Accepts 1 to 30 characters that start with a word character, followed by word
            // characters or dots, with no ".." and no trailing dot.
            RuleFor(command => command.Instagram)
                .Matches(@"^(?!.*\.\.)(?!.*\.$)[^\W][\w.]{0,29}$")
                .When(command => !string.IsNullOrEmpty(command.Instagram), ApplyConditionTo.AllValidators)
                .WithErrorCode(ErrorCode.ACCOUNT_INSTAGRAM_INVALID.ToString());
        }
    }
}
