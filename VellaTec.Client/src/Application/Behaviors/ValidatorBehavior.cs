/*
 * A MediatR pipeline step that checks a request with the FluentValidation validators injected for
 * its type before passing it on. With no validators registered, the request goes straight to next.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FluentValidation;
using MediatR;

namespace VellaTec.Client.Application.Behaviors
{
    /// <summary>
    /// Runs every validator of the request before its handler; any failure throws a
    /// ValidationException and the handler is not called.
    /// </summary>
    public class ValidatorBehavior<TRequest, TResponse> : IPipelineBehavior<TRequest, TResponse>
    {
        private readonly IEnumerable<IValidator<TRequest>> validators;

        public ValidatorBehavior(IEnumerable<IValidator<TRequest>> validators)
        {
            this.validators = validators;
        }

        public async Task<TResponse> Handle(TRequest request, CancellationToken cancellationToken, RequestHandlerDelegate<TResponse> next)
        {
            // Each validator runs synchronously and all of them run, so a single exception reports
            // the failures from every validator, not just the first one that fails.
            var failures = validators
                .Select(validator => validator.Validate(request))
                .SelectMany(result => result.Errors)
                .Where(failure => failure != null)
                .ToList();

            if (failures.Any())
            {
                throw new ValidationException(failures);
            }

            // Runs the next behaviour in the pipeline, or the handler itself, and returns its
            // response unchanged.
            return await next();
        }
    }
}
