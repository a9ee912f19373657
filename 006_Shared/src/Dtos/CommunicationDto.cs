/*
 * Two nullable link flags, each true, false or null, plus a required NCPTYPE value.
 */
using Shared.Enums;

namespace Shared.Dtos;

public record CommunicationDto(bool? CommunicationEstablished, bool? CommunicationAlive, NCPTYPE NcpType);
