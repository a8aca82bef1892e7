/*
 * Validates direction-creation commands with only the shared way rules of the base validator.
 */
using VellaTec.Client.Application.Model;

namespace VellaTec.Client.Application.Validators
{
    public class CreateDirectionCommandValidator : CreateWayCommandValidatorBase<CreateDirectionCommand>
    {
        public CreateDirectionCommandValidator()
        {

        }
    }
}
