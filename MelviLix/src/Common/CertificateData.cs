/*
 * Converts a .NET certificate with an RSA private key into a BouncyCastle certificate and
 * private-key parameter, all in the constructor. A null certificate throws ArgumentNullException,
 * and one without an RSA private key throws InvalidOperationException.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;

namespace MelviLix.Common;

public sealed record CertificateData
{
	readonly Org.BouncyCastle.X509.X509Certificate _certificate;
	readonly AsymmetricKeyParameter _privateKey;
	public CertificateData(X509Certificate2 certificate) {
		if (certificate != null)
		{
			_certificate = DotNetUtilities.FromX509Certificate(certificate);
			// The RSA object is disposed once its parameters, private ones included, are exported.
			using var key = certificate.GetRSAPrivateKey() ?? throw new InvalidOperationException("Certificate does not contain an RSA private key.");
			var rSAParameters = key.ExportParameters(includePrivateParameters: true);
			var keyPair = DotNetUtilities.GetRsaKeyPair(rSAParameters);
			_privateKey = keyPair.Private;
			return;
		}

		throw new System.ArgumentNullException("certificate");
	}
	public Org.BouncyCastle.X509.X509Certificate Certificate => _certificate;

	public AsymmetricKeyParameter PrivateKey => _privateKey;
}
