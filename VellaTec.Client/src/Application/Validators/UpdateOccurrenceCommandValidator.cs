/*
 * The occurrence date, in Unix seconds, must be strictly later than now, or WAY_CRON_INVALID is
 * reported. DateTimeOffset compares instants, so the result does not depend on the offsets.
 */
using System;
using VellaTec.Client.Application.Model;
using FluentValidation;

namespace VellaTec.Client.Application.Validators
{
    public class UpdateOccurrenceCommandValidator : AbstractValidator<UpdateOccurrenceCommand>
    {
        public UpdateOccurrenceCommandValidator()
        {
            RuleFor(command => command.OccurrenceDate)
                .Must(HaveValidOccurrenceDate)
                .WithErrorCode(ErrorCode.WAY_CRON_INVALID.ToString());
        }

        private bool HaveValidOccurrenceDate(long occurrenceDate)
        {
            return DateTimeOffset.FromUnixTimeSeconds(occurrenceDate).ToLocalTime() > DateTimeOffset.Now.ToLocalTime();
        }
    }
}
