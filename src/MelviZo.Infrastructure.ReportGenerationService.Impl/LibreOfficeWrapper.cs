/*
 * Converts a document stream to PDF by running LibreOffice headless as a separate process. Each
 * conversion writes the input to a random temp file, runs soffice with a private user profile
 * directory, waits for the PDF to appear and returns an open FileStream on it. Output streams stay
 * open and tracked until Dispose. Dispose closes them and deletes the PDF files and the profile
 * directory, so a returned stream must be read before the wrapper is disposed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using MelviZo.Infrastructure.Common.Extensions;
using MelviZo.Infrastructure.ReportGenerationService.Interfaces.Exceptions;

namespace MelviZo.Infrastructure.ReportGenerationService.Impl
{
    internal class LibreOfficeWrapper : IDisposable
    {
        /// <summary>
        ///     Как долго ждать, пока появится файл
        /// </summary>
        private const int PDF_WAIT_TIMEOUT = 3000;

        /// <summary>
        ///     Количество итераций в ожидании файла
        /// </summary>
        private const int PDF_WAIT_ITERATIONS = 10 * 3;

        private readonly string _loHomePath;
        private readonly string _loProgramPath;
        private readonly string _tmpPath;
        private readonly string _loConversionHome;
        private readonly Dictionary<string, Stream> _outputStreams;
        private bool _disposed;
        private bool _disposing;

        public LibreOfficeWrapper(string loHome)
        {
            if (!Directory.Exists(loHome))
            {
                throw new ArgumentException("Path not found: " + loHome);
            }

            _loHomePath = loHome;

            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                _loProgramPath = Path.Combine(_loHomePath, "soffice.com").UnifyPath();
            }
            else
            {
                _loProgramPath = Path.Combine(_loHomePath, "soffice").UnifyPath();
            }

            if (!File.Exists(_loProgramPath))
            {
                throw new Exception("LibreOffice executable is not found on this path: " + _loHomePath);
            }

            _tmpPath = Path.GetTempPath();
            // Passed to LibreOffice as its UserInstallation, so conversions use a separate profile
            // under the temp directory that Clean can delete.
            _loConversionHome = Path.Combine(_tmpPath, "LibreOffice_Conversion").UnifyPath();
            _outputStreams = new Dictionary<string, Stream>();
        }

        ~LibreOfficeWrapper()
        {
            if (!_disposed && !_disposing)
            {
                Clean();
            }
        }

        public void Dispose()
        {
            // _disposing is set before Clean so the finalizer skips cleanup from here on. The
            // finalizer still runs later but does nothing once _disposed is true.
            _disposing = true;
            Clean();
            _disposed = true;
        }

        public async Task<Stream> ConvertToPdf(Stream input)
        {
            if (input.CanSeek)
            {
                input.Seek(0, SeekOrigin.Begin);
            }

            var inputFileName = Path.Combine(_tmpPath, Path.GetRandomFileName() + ".doc").UnifyPath();

            try
            {
                // LibreOffice names its output after the input file's base name inside --outdir,
                // so the expected PDF path is known in advance.
                var outputFileName = Path
                    .Combine(_tmpPath, Path.GetFileNameWithoutExtension(inputFileName) + ".pdf")
                    .UnifyPath();

                using (var fs = new FileStream(inputFileName, FileMode.Create))
                {
                    await input.CopyToAsync(fs);
                }

                var winFilePrefix = Environment.OSVersion.Platform == PlatformID.Win32NT ? "/" : string.Empty;
                var conversionHome = "file://" + winFilePrefix + Uri.EscapeUriString(_loConversionHome);
                var psi = new ProcessStartInfo
                {
                    WorkingDirectory = _loHomePath,
                    FileName = _loProgramPath,
                    Arguments = "--headless "
                                + "\"-env:UserInstallation=" + conversionHome + "\" "
                                + "--convert-to pdf:writer_pdf_Export "
                                + "--outdir \"" + _tmpPath.UnifyPath() + "\" "
                                + "\"" + inputFileName + "\"",
                    UseShellExecute = false,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true
                };

                using (var process = Process.Start(psi))
                {
                    // Redirected output and error are drained asynchronously so the child process
                    // cannot block on a full pipe while WaitForExit waits.
                    process.BeginOutputReadLine();
                    process.BeginErrorReadLine();
                    process.WaitForExit();
                }

                // The PDF may appear after the process exits. Polling waits up to 30 × 3000 ms =
                // 90 s, sleeping only while the file is still missing.
                for (var i = 0; i < PDF_WAIT_ITERATIONS; i++)
                {
                    // ReSharper disable once RedundantIfElseBlock
                    if (!File.Exists(outputFileName))
                    {
                        await Task.Delay(PDF_WAIT_TIMEOUT);
                    }
                }

                if (!File.Exists(outputFileName))
                {
                    throw new ReportingException("PDF file wasn't generated");
                }

                var result = new FileStream(outputFileName, FileMode.Open);
                // The stream is owned by this wrapper from here on; Clean closes it and deletes
                // its file.
                _outputStreams.Add(outputFileName, result);

                return result;
            }
            finally
            {
                // The temporary input copy is removed whether conversion succeeded or threw.
                if (File.Exists(inputFileName))
                {
                    File.Delete(inputFileName);
                }
            }
        }

        private void Clean()
        {
            // A call after Dispose has completed returns at once, and any error during cleanup is
            // swallowed so it does not escape disposal or finalization.
            if (_disposed)
            {
                return;
            }

            try
            {
                foreach (var kvp in _outputStreams)
                {
                    if (kvp.Value.CanRead)
                    {
                        kvp.Value.Close();
                    }
                    if (File.Exists(kvp.Key))
                    {
                        File.Delete(kvp.Key);
                    }
                }

                if (Directory.Exists(_loConversionHome))
                {
                    Directory.Delete(_loConversionHome, true);
                }
            }
            catch
            {
                // ignored
            }
        }
    }
}
