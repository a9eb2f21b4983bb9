#!/usr/bin/env bash
# LDAP server for the Ldap tests: OpenLDAP slapd on 127.0.0.1:18289 only, from a slapd.conf
# written here (mdb database in /tmp/ipworks-ldap, suffix dc=example,dc=test, rootdn
# cn=admin,dc=example,dc=test with password "secret", sssvlv overlay for server-side sort),
# seeded with ldapadd: five people under ou=people (uidNumber 1001-1005 for the ordering
# filters and sort keys), alice with password "alicepw" and two phone numbers, an empty
# ou=scratch for the write tests and a referral entry ou=remote. SASL DIGEST-MD5 (host and so
# realm 127.0.0.1): a SASL name maps to uid=<name>,ou=people, whose cleartext userPassword it
# checks (alice). Idempotent.
port=18289
dir=/tmp/ipworks-ldap
url=ldap://127.0.0.1:$port/
ldapwhoami -H $url -Y DIGEST-MD5 -U alice -w alicepw -Q >/dev/null 2>&1 && exit 0
[ -f $dir/slapd.pid ] && kill "$(cat $dir/slapd.pid)" 2>/dev/null && sleep 0.5
rm -rf $dir && mkdir -p $dir/db
cat > $dir/slapd.conf <<CONF
include /etc/ldap/schema/core.schema
include /etc/ldap/schema/cosine.schema
include /etc/ldap/schema/inetorgperson.schema
include /etc/ldap/schema/nis.schema
modulepath /usr/lib/ldap
moduleload back_mdb
moduleload sssvlv
sasl-host 127.0.0.1
authz-regexp "^uid=([^,]*),(cn=[^,]*,)?cn=digest-md5,cn=auth$" "uid=\$1,ou=people,dc=example,dc=test"
pidfile $dir/slapd.pid
argsfile $dir/slapd.args
database mdb
suffix "dc=example,dc=test"
rootdn "cn=admin,dc=example,dc=test"
rootpw secret
directory $dir/db
overlay sssvlv
CONF
slapd -h $url -f $dir/slapd.conf -u root -g root || exit 1
for i in $(seq 50); do
  ldapsearch -x -H $url -b "" -s base >/dev/null 2>&1 && break
  sleep 0.1
done
ldapadd -x -H $url -D cn=admin,dc=example,dc=test -w secret >/dev/null <<LDIF || exit 1
dn: dc=example,dc=test
objectClass: dcObject
objectClass: organization
dc: example
o: Example

dn: ou=people,dc=example,dc=test
objectClass: organizationalUnit
ou: people

dn: ou=scratch,dc=example,dc=test
objectClass: organizationalUnit
ou: scratch

dn: ou=remote,dc=example,dc=test
objectClass: referral
objectClass: extensibleObject
ou: remote
ref: ldap://127.0.0.1:18290/ou=remote,dc=elsewhere,dc=test

$(n=1000; for p in alice:Smith bob:Jones carol:Brown dave:Adams erin:White; do
u=${p%%:*}; s=${p##*:}; n=$((n+1))
printf 'dn: uid=%s,ou=people,dc=example,dc=test\nobjectClass: inetOrgPerson\nobjectClass: extensibleObject\nuid: %s\ncn: %s %s\nsn: %s\nmail: %s@example.test\nuidNumber: %s\n' $u $u $u $s $s $u $n
[ $u = alice ] && printf 'userPassword: alicepw\ntelephoneNumber: 555-0100\ntelephoneNumber: 555-0101\n'
echo
done)
LDIF
