/*
 * Stand-in for CeeUtil.dll, the native Windows helper that drives the background download
 * service and the task scheduler for LaunchManager. Built as libCeeUtil.dll.so, it keeps each
 * job as a file in /tmp/CeeUtil that holds the process id of a detached shell doing the job:
 * a scheduled job waits for its minute, runs the program and stays listed until it is cleaned;
 * a download job retries curl until the download succeeds, runs the program and removes itself.
 */
#define _GNU_SOURCE
#include <errno.h>
#include <fcntl.h>
#include <limits.h>
#include <signal.h>
#include <stdio.h>
#include <sys/stat.h>
#include <sys/wait.h>
#include <time.h>
#include <unistd.h>

#define JOB_DIR "/tmp/CeeUtil"
#define MDL_STR 256

static const char *SCHEDULER_SCRIPT = "sleep \"$1\" && exec \"$2\" $3";
static const char *BITS_SCRIPT =
	"until curl -sfo \"$2\" \"$1\"; do sleep 5; done; \"$3\" $4; rm -f \"$5\"";

static void jobPath(char *path, const char *kind, const char *job)
{
	snprintf(path, PATH_MAX, JOB_DIR "/%s.%s", kind, job);
}

/* Lists the job, then starts sh with the script and its arguments in a session of its own. */
static int startJob(const char *path, const char *script, const char *args[5])
{
	int fds[2], fd;
	pid_t child, pid = 0;
	FILE *file;

	mkdir(JOB_DIR, 0777);
	if((file = fopen(path, "w")) == NULL)
		return 0;
	fclose(file);
	if(pipe2(fds, O_CLOEXEC) != 0)
	{
		unlink(path);
		return 0;
	}
	child = fork();
	if(child == 0)
	{
		pid = fork();
		if(pid == 0)
		{
			fd = open("/dev/null", O_RDWR);
			setsid();
			dup2(fd, 0);
			dup2(fd, 1);
			dup2(fd, 2);
			execl("/bin/sh", "sh", "-c", script, "sh", args[0], args[1], args[2], args[3], args[4],
				(char *)NULL);
			_exit(127);
		}
		write(fds[1], &pid, sizeof(pid));
		_exit(0);
	}
	close(fds[1]);
	if(child > 0)
	{
		while(waitpid(child, NULL, 0) < 0 && errno == EINTR)
			;
		if(read(fds[0], &pid, sizeof(pid)) != sizeof(pid))
			pid = 0;
	}
	close(fds[0]);
	if(pid <= 0)
	{
		unlink(path);
		return 0;
	}
	/* A download that has already finished has removed its job, so the file is not made again. */
	if((fd = open(path, O_WRONLY | O_TRUNC)) >= 0)
	{
		dprintf(fd, "%d\n", (int)pid);
		close(fd);
	}
	return 1;
}

/* Stops the job's shell and everything it started, and removes the job. */
static int cleanJob(const char *path)
{
	int pid = 0;
	FILE *file = fopen(path, "r");

	if(file == NULL)
		return 0;
	if(fscanf(file, "%d", &pid) == 1 && pid > 0)
		kill(-pid, SIGTERM);
	fclose(file);
	return unlink(path) == 0;
}

static int hasJob(const char *path)
{
	return access(path, F_OK) == 0;
}

int _startSchedulerJob(const char *exe, const char *job, const char *params, int year, int month,
	int day, int hour, int minute)
{
	char path[PATH_MAX], seconds[32];
	struct tm at = {0};
	time_t wait;
	const char *args[5] = {seconds, exe, params ? params : "", "", ""};

	at.tm_year = year - 1900;
	at.tm_mon = month - 1;
	at.tm_mday = day;
	at.tm_hour = hour;
	at.tm_min = minute;
	at.tm_isdst = -1;
	wait = mktime(&at) - time(NULL);
	snprintf(seconds, sizeof(seconds), "%ld", wait > 0 ? (long)wait : 0L);
	jobPath(path, "scheduler", job);
	return startJob(path, SCHEDULER_SCRIPT, args);
}

int _isSchedulerJobRun(const char *job)
{
	char path[PATH_MAX];
	jobPath(path, "scheduler", job);
	return hasJob(path);
}

int _cleanSchedulerJob(const char *job)
{
	char path[PATH_MAX];
	jobPath(path, "scheduler", job);
	return cleanJob(path);
}

int _startBitsJob(const char *url, const char *localFile, const char *exe, const char *job,
	const char *params)
{
	char path[PATH_MAX];
	const char *args[5] = {url, localFile, exe, params ? params : "", path};

	jobPath(path, "bits", job);
	return startJob(path, BITS_SCRIPT, args);
}

int _isBitsJobRun(const char *job)
{
	char path[PATH_MAX];
	jobPath(path, "bits", job);
	return hasJob(path);
}

int _cleanBitsJob(const char *job, char *description, int *code)
{
	char path[PATH_MAX];
	jobPath(path, "bits", job);
	if(cleanJob(path))
		return 1;
	snprintf(description, MDL_STR, "No download job named %s", job);
	*code = ENOENT;
	return 0;
}
