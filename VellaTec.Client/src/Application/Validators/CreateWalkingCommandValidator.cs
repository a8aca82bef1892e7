/*
 * Validates walking-creation commands with only the shared way rules; MediatorModule scans this
 * class's assembly for validators.
 */
using FluentValidation;
using VellaTec.Client.Application.Model;

namespace VellaTec.Client.Application.Validators
{
    public class CreateWalkingCommandValidator : CreateWayCommandValidatorBase<CreateWalkingCommand>
    {
        public CreateWalkingCommandValidator()
        {

        }
    }
}
