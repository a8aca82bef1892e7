/*
 * Shared FluentValidation rules for way-creation commands, covering the name, the duration and the
 * schedule. Each failure is tagged with an ErrorCode name, and subclasses inherit all the rules
 * through this constructor.
 */
using System;
using FluentValidation;
using VellaTec.Client.Application.Model;

namespace VellaTec.Client.Application.Validators
{
    public abstract class CreateWayCommandValidatorBase<TWayCommand> : AbstractValidator<TWayCommand> where TWayCommand: CreateWayCommandBase
    {
        public CreateWayCommandValidatorBase()
        {
            // The name must be non-empty, 3 to 25 characters long and contain at least one letter;
            // a length failure reuses WAY_NAME_REQUIRED.
            RuleFor(command => command.WayName)
                .NotEmpty()
                    .WithErrorCode(ErrorCode.WAY_NAME_REQUIRED.ToString())
                .Length(3, 25)
                    .WithErrorCode(ErrorCode.WAY_NAME_REQUIRED.ToString())
                .Matches(@"\p{L}")
                    .WithErrorCode(ErrorCode.WAY_NAME_INVALID.ToString());

            RuleFor(command => command.WayDuration)
                .Must(HaveValidDuration)
                    .WithErrorCode(ErrorCode.WAY_DURATION_INVALID.ToString());

            // Checked on the whole command: a recurrent way needs at least one day, and a one-off
            // way needs a date later than now.
            RuleFor(command => command)
                .Must(HaveValidWayDate)
                    .WithErrorCode(ErrorCode.WAY_CRON_INVALID.ToString());
        }

        private bool HaveValidDuration(TimeSpan duration)
        {
            // 30 seconds fails; exactly one minute passes.
            return duration.TotalMinutes >= 1;
        }

        private bool HaveValidWayDate(TWayCommand command)
        {
            return (command.IsRecurrent && command.WayRecurrenceDays.Count > 0) || (!command.IsRecurrent && command.WayDate > DateTime.Now);
        }
    }
}
