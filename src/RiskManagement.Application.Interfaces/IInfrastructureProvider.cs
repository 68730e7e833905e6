/*
 * Bundles the logger and object mapper that the commands share.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;

namespace RiskManagement.Application.Interfaces;

public interface IInfrastructureProvider
{
    ILogger<IInfrastructureProvider> Logger { get; }

    IMapper Mapper { get; }
}
